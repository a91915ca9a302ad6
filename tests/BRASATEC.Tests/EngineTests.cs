/*
 * Runs HBRegEngine.Estimate on TestProvider data and checks the result, the output files and
 * cancellation. Run hands the provider and progress to the engine, which fills a dictionary
 * mapping output keys to file paths. Run then parses one chosen CSV into rows and replaces every
 * path with that file's text, deleting the file. Tests inspect file contents without leaving files
 * behind.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg;
using BRASATEC.Data.IO;
using Xunit;

namespace BRASATEC.Tests
{
    public class EngineTests
    {
        private static EstimationResult Run(TestProvider provider, RecordingProgress progress, out Dictionary<string, string> dicFiles, out List<string[]> lstRows, string strKey)
        {
            dicFiles = new Dictionary<string, string>();
            string strResults = null;
            // When Estimate returns, output keys such as CSV, LOG or COV map to file paths. The
            // results string is not examined.
            EstimationResult result = HBRegEngine.Estimate(provider, progress, ref dicFiles, ref strResults);

            lstRows = new List<string[]>();
            // A missing key leaves the rows empty, as in the cancel test.
            if (dicFiles.ContainsKey(strKey))
            {
                // The reader is closed before the loop below reads and deletes the file.
                using (CSVFileReader reader = CSVFileReader.Open(dicFiles[strKey], CultureInfo.InvariantCulture))
                {
                    string[] astrRow;
                    while ((astrRow = reader.ReadLine()) != null)
                    {
                        lstRows.Add(astrRow);
                    }
                }
            }
            // Each file is read into the dictionary in place of its path, then deleted.
            foreach (string strFileKey in dicFiles.Keys.ToList())
            {
                string strFile = dicFiles[strFileKey];
                dicFiles[strFileKey] = File.ReadAllText(strFile);
                File.Delete(strFile);
            }
            return result;
        }

        private static double Column(List<string[]> lstRows, int iColumn)
        {
            // Skips the header row and averages one column over all respondents, parsing with the
            // same invariant culture the CSV reader used.
            return lstRows.Skip(1).Average(r => double.Parse(r[iColumn], CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EstimateRecoversKnownCoefficients()
        {
            var progress = new RecordingProgress();
            Dictionary<string, string> dicFiles;
            List<string[]> lstRows;

            // The true model is y = 2 + 3x with small noise.
            Assert.Equal(EstimationResult.Succeeded, Run(new TestProvider(2, 3), progress, out dicFiles, out lstRows, "CSV"));
            Assert.Equal(EstimationResult.Succeeded, progress.Result);
            Assert.Contains("LOG", dicFiles.Keys);
            Assert.Equal(new[] { "Case", "R-Squared", "Constant", "x" }, lstRows[0]);
            // A header plus one row for each of the 30 respondents.
            Assert.Equal(31, lstRows.Count);
            // Column 2 is Constant and column 3 is x, after Case and R-Squared. Each mean must lie
            // within 0.5 of the true 2 or 3.
            Assert.InRange(Column(lstRows, 2), 1.5, 2.5);
            Assert.InRange(Column(lstRows, 3), 2.5, 3.5);

            // The log's mean variance of each variable is the mean of Lambda's diagonal over the saved draws.
            double[][] aadLambda = dicFiles["COV"].Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Skip(1)
                .Select(l => l.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            // Takes the two rows after the table header, one for Constant and one for x; their
            // third whitespace-separated field sits under Variance. The log is parsed with the
            // current culture, unlike the CSVs.
            string[] astrLog = dicFiles["LOG"].Split('\n').SkipWhile(l => !l.StartsWith("Variable        Beta  Variance")).Skip(1).Take(2).ToArray();
            Assert.Equal(aadLambda.Average(r => r[1]), double.Parse(astrLog[0].Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)[2], CultureInfo.CurrentCulture), 3);
            Assert.Equal(aadLambda.Average(r => r[3]), double.Parse(astrLog[1].Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)[2], CultureInfo.CurrentCulture), 3);
        }

        [Fact]
        public void SignConstraintHoldsInEverySavedDraw()
        {
            // The true slope is −1, with the constraint pair {1, int.MaxValue}.
            var provider = new TestProvider(2, -1) { SaveRandomDraws = true, Constraints = new[] { new[] { 1, int.MaxValue } } };
            Dictionary<string, string> dicFiles;
            List<string[]> lstRows;

            Assert.Equal(EstimationResult.Succeeded, Run(provider, new RecordingProgress(), out dicFiles, out lstRows, "DRA"));
            // With random draws saved, DRA holds a header plus one row per respondent for each
            // saved draw: 1 + 30 × 50 = 1501.
            Assert.Equal(1 + 30 * provider.SavedDrawCount, lstRows.Count);
            // Column 4 must be non-negative in every draw row, even though the data's slope is −1.
            Assert.All(lstRows.Skip(1), r => Assert.True(double.Parse(r[4], CultureInfo.InvariantCulture) >= 0));
        }

        [Fact]
        public void CancelEndsWithoutResultFiles()
        {
            // Cancel is true from the start, so the first check ends the run.
            var progress = new RecordingProgress { Cancel = true };
            Dictionary<string, string> dicFiles;
            List<string[]> lstRows;

            Assert.Equal(EstimationResult.Cancelled, Run(new TestProvider(2, 3), progress, out dicFiles, out lstRows, "CSV"));
            Assert.Equal(EstimationResult.Cancelled, progress.Result);
            // The cancelled run leaves no CSV, DRA or STD output, so Run reads no rows.
            Assert.DoesNotContain("CSV", dicFiles.Keys);
            Assert.DoesNotContain("DRA", dicFiles.Keys);
            Assert.DoesNotContain("STD", dicFiles.Keys);
        }
    }
}
