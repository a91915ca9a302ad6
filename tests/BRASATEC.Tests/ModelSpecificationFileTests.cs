/*
 * Checks how ModelSpecificationFile reads a task, respondent, alternative CSV. Each test writes
 * its lines to spec.csv in a new folder, opens it with the invariant culture, and compares either
 * the parsed tuples or the exception message.
 */
using System;
using System.Globalization;
using System.Linq;

using BRASATEC.Analysis.HBReg.Project;
using Xunit;

namespace BRASATEC.Tests
{
    public class ModelSpecificationFileTests
    {
        private static ModelSpecificationFile Open(params string[] astrLines)
        {
            return ModelSpecificationFile.OpenFile(TestProject.Write(TestProject.NewFolder(), "spec.csv", astrLines), CultureInfo.InvariantCulture);
        }

        private static string Error(params string[] astrLines)
        {
            return Assert.Throws<Exception>(() => Open(astrLines)).Message;
        }

        [Fact]
        public void RowsGiveZeroBasedTaskAndRespondent()
        {
            // Task and respondent are stored one lower than in the file, and the alternative as
            // read: 2,5,3 gives (1, 4, 3). The header row is skipped.
            Assert.Equal(new[] { Tuple.Create(1, 4, 3), Tuple.Create(0, 0, 1) }, Open("Task,Respondent,Alternative", "2,5,3", "1,1,1").Specifications);
            // No header; a fourth column is ignored and a blank line ends the rows.
            Assert.Equal(new[] { Tuple.Create(1, 4, 3), Tuple.Create(0, 1, 2) }, Open("2,5,3", "1,2,2,9", "", "7,7,7").Specifications);
        }

        [Fact]
        public void BadRowsGiveTheirMessages()
        {
            // Row numbers count the header as row 1, so the short line is row 3.
            Assert.Equal("There are 2 columns on row 3, however there should be 3 columns.  Something may be wrong with the file.", Error("Task,Respondent,Alternative", "1,1,1", "2,2"));
            // With no header, the unparsable x is on row 2.
            Assert.Equal("On row 2, there was an error reading the values.  Please make sure the file is formatted correctly.", Error("1,1,1", "1,x,1"));
            // An empty file fails at the header row.
            Assert.Equal("There was an error attempting to read the header row.", Error());
        }
    }
}
