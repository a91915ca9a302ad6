/*
 * Stores build respondents through a writer, then reads them back by index. It also checks the
 * random generator's first draw for a fixed seed. The writer is disposed before the list is read.
 * The second record uses a non-ASCII ID and multi-row X, which shows strings and nested arrays
 * come back intact.
 */
using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg.Build;
using Xunit;

namespace BRASATEC.Tests
{
    public class RespondentListTests
    {
        [Fact]
        public void StoredRespondentComesBackWhole()
        {
            using (var list = new RespondentList<BuildRespondent>())
            {
                using (var writer = list.GetWriter())
                {
                    writer.Add(new BuildRespondent { ID = "first", X = new[] { new double[] { 1 } }, Y = new double[] { 0 } });
                    writer.Add(new BuildRespondent { ID = "Zoë", Weight = 2.5, Demographics = new double[] { 1, 0, 3.5 }, X = new[] { new double[] { 1, 2 }, new double[] { 1, -4 } }, Y = new double[] { 7, 8 } });
                }

                // Index 1 is the second record added, so the first record must be skipped
                // correctly when reading.
                BuildRespondent r = list[1];

                Assert.Equal(2, list.Count);
                Assert.Equal("Zoë", r.ID);
                Assert.Equal(2.5, r.Weight);
                Assert.Equal(new double[] { 1, 0, 3.5 }, r.Demographics);
                Assert.Equal(new[] { new double[] { 1, 2 }, new double[] { 1, -4 } }, r.X);
                Assert.Equal(new double[] { 7, 8 }, r.Y);
            }
        }

        [Fact]
        public void MersenneTwisterGivesTheReferenceSequence()
        {
            // MT19937 seeded with 5489: the first 53-bit double from its first two outputs.
            var rand = new MTRandomGenerator();
            rand.Seed(5489);

            // The comparison is made to 15 decimal places.
            Assert.Equal(0.8147236863931789, rand.NextDouble(1.0), 15);
        }
    }
}
