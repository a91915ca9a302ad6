/*
 * Runs ModelEstimation.Estimate end to end on generated projects and inspects the zip archives it
 * writes into the project's Utilities folder. Setup configures the model, saves the project and
 * fetches the read-only copy. Estimate runs that copy with a new HBRegLicense and a
 * RecordingProgress. Archives, Entries and Rows then find the archives, read every entry as text
 * and split CSV text into trimmed fields. The tests vary covariates, output options, the prior
 * covariance, respondent count and filters, and check which files appear and what they hold.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using Xunit;

namespace BRASATEC.Tests
{
    public class ModelEstimationTests
    {
        /// <summary>
        /// Y ~ A (part-worth) + X (covariate) set up as the program does, saved, and handed back
        /// as the read-only copy that estimation gets.
        /// </summary>
        private static IModel Setup(HBRegProject project, int iBurnIn = 200, int iDraws = 50, Action<IHBProjectSettings> configure = null)
        {
            // The editable model is changed and the project saved before the read-only fetch at
            // the end.
            IModel model = project.ModelManager.GetModel(1, project.VariableInfo, false);
            model.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            model.AddVariableSpec(3, AttributeCodingMethod.Covariate);
            model.Settings.BurnInIterations = iBurnIn;
            model.Settings.SavedDrawCount = iDraws;
            model.Settings.SkipDraws = 2;
            model.Settings.SkipGraph = 10;
            model.Settings.SkipLog = 50;
            if (configure != null)
            {
                // Runs after the fixed settings, so a test can override any of them.
                configure(model.Settings);
            }
            project.Save();
            return project.ModelManager.GetModel(1, project.VariableInfo, true);
        }

        private static RecordingProgress Estimate(HBRegProject project, IModel model, ApplicationSettings settings = null)
        {
            var progress = new RecordingProgress();
            // Uses TestProject.Settings() unless the caller passes settings.
            ModelEstimation.Estimate(model, project, project.UtilityManager, new HBRegLicense(), settings ?? TestProject.Settings(),
                new Dictionary<string, long>(), progress);
            return progress;
        }

        private static string[] Archives(HBRegProject project)
        {
            // Archives sit in "<project file name> Utilities" inside the project folder. If the
            // folder is missing, no archive was written and the result is empty.
            string strFolder = Path.Combine(project.GetProjectPath(), Path.GetFileNameWithoutExtension(project.GetProjectFileName()) + " Utilities");
            // Ordering by path length puts a name with a " (2)" suffix after its base name.
            return Directory.Exists(strFolder) ? Directory.GetFiles(strFolder, "*.zip").OrderBy(f => f.Length).ToArray() : new string[0];
        }

        private static Dictionary<string, string> Entries(string strArchive)
        {
            using (ZipArchive zip = ZipFile.OpenRead(strArchive))
            {
                // Each entry is read whole as text and keyed by its full name.
                return zip.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
            }
        }

        private static string[][] Rows(string strText)
        {
            // Splits on CR and LF, dropping blank lines, then on every comma, quoted or not, and
            // trims surrounding quotes.
            return strText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split(',').Select(f => f.Trim('"')).ToArray()).ToArray();
        }

        [Fact]
        public void EstimationArchivesEveryOutputAndRecoversCoefficients()
        {
            // 20 respondents of 9 tasks each, with no demographics.
            HBRegProject project = TestProject.Create(TestProject.DataLines(20, 9));

            RecordingProgress progress = Estimate(project, Setup(project));

            Assert.Equal(EstimationResult.Succeeded, progress.Result);
            string[] astrArchives = Archives(project);
            // One run writes one archive, whose name starts with the dependent variable Y.
            Assert.Single(astrArchives);
            Assert.StartsWith("Y ", Path.GetFileName(astrArchives[0]));
            Dictionary<string, string> dicEntries = Entries(astrArchives[0]);
            // Keys are sorted ordinally so the expected order doesn't depend on culture.
            Assert.Equal(new[] { "alpha.csv", "covariances.csv", "filters.txt", "log.txt", "point_estimates.csv", "priorcovariances.csv",
                "project.id", "report.txt", "settings.xml", "standard_deviations.csv" }, dicEntries.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.StartsWith("Generator=HB" + Environment.NewLine + "Project=data" + Environment.NewLine + "DependentVariable=1", dicEntries["project.id"]);
            Assert.Contains("<BurnInIterations>200</BurnInIterations>", dicEntries["settings.xml"]);
            Assert.Contains("No respondent filters are applied.", dicEntries["filters.txt"]);

            string[][] aastrRows = Rows(dicEntries["point_estimates.csv"]);
            Assert.Equal(new[] { "Case", "R-Squared", "Constant", "A_2 [Part-Worth]", "A_3 [Part-Worth]", "X [Covariate]" }, aastrRows[0]);
            // A header plus 20 respondents.
            Assert.Equal(21, aastrRows.Length);
            double[] adTruth = { 1, 1, -1, 2 };
            for (int i = 0; i < adTruth.Length; i++)
            {
                // Columns 2 to 5 are Constant, A_2, A_3 and X. Each column's mean over respondents
                // must lie within 0.5 of its adTruth value.
                Assert.InRange(aastrRows.Skip(1).Average(r => double.Parse(r[i + 2], CultureInfo.InvariantCulture)), adTruth[i] - 0.5, adTruth[i] + 0.5);
            }
        }

        [Fact]
        public void CovariatesGiveOneAlphaBlockPerCodedColumn()
        {
            // A demographics file supplies the covariates used for the alpha matrix.
            HBRegProject project = TestProject.Create(TestProject.DataLines(20, 6), TestProject.DemographicLines(20));
            IModel model = Setup(project, 20, 5, s =>
            {
                // The cast relies on the settings holding an AlphaMatrix. Every project covariate
                // is included.
                var alpha = (AlphaMatrix)s.AlphaMatrixInfo;
                alpha.Covariates = project.Covariates.ToArray();
                foreach (CovariateVariableInfo c in alpha.Covariates)
                {
                    c.Include = true;
                }
                alpha.Type = AlphaMatrixType.Covariates;
            });

            Estimate(project, model);

            string[][] aastrRows = Rows(Entries(Archives(project)[0])["alpha.csv"]);
            // The three covariate labels each repeat once per coded column (Constant, A_2, A_3,
            // X), giving 1 + 3 × 4 = 13 fields.
            Assert.Equal(new[] { "Iteration" }.Concat(new[] { "Intercept", "Region (1)", "Income" }.SelectMany(l => Enumerable.Repeat(l, 4))), aastrRows[0]);
            Assert.All(aastrRows.Skip(1), r => Assert.Equal(13, r.Length));
        }

        [Fact]
        public void OutputChoicesDecideTheArchivedFiles()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(20, 6));
            ApplicationSettings settings = TestProject.Settings();
            // Turning off the COV option alone also leaves out standard_deviations.csv, as the
            // asserts below expect.
            settings.SetFileOption("COV", false);

            // SaveRandomDraws adds draws.csv to the archive.
            Estimate(project, Setup(project, 20, 5, s => s.SaveRandomDraws = true), settings);

            Dictionary<string, string> dicEntries = Entries(Archives(project)[0]);
            Assert.Contains("draws.csv", dicEntries.Keys);
            Assert.DoesNotContain("standard_deviations.csv", dicEntries.Keys);
            Assert.DoesNotContain("covariances.csv", dicEntries.Keys);
        }

        [Fact]
        public void CustomPriorCovarianceMatrixIsUsed()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(20, 6));
            // A 4 × 4 matrix, one row per coded column, with 3 on the diagonal and 0.5 elsewhere.
            double[][] aadPrior = Enumerable.Range(0, 4).Select(i => Enumerable.Range(0, 4).Select(j => i == j ? 3.0 : 0.5).ToArray()).ToArray();
            IModel model = Setup(project, 20, 5, s =>
            {
                s.UsePriorCovarianceMatrix = true;
                ((PriorCovarianceMatrix)s.PriorCovarianceMatrixInfo).Matrix = aadPrior;
            });

            Estimate(project, model);

            Dictionary<string, string> dicEntries = Entries(Archives(project)[0]);
            // The archived file must hold the custom matrix exactly.
            Assert.Equal(aadPrior, Rows(dicEntries["priorcovariances.csv"]).Select(r => r.Select(f => double.Parse(f, CultureInfo.InvariantCulture)).ToArray()));
            Assert.Contains("Using custom prior-covariance matrix", dicEntries["log.txt"]);
        }

        [Fact]
        public void LicenceLimitsTheRespondents()
        {
            // 55 respondents, more than the licence builds.
            HBRegProject project = TestProject.Create(TestProject.DataLines(55, 3));

            Estimate(project, Setup(project, 20, 5));

            string[][] aastrRows = Rows(Entries(Archives(project)[0])["point_estimates.csv"]);
            // Only respondents 1 to 50 appear, in file order.
            Assert.Equal(Enumerable.Range(1, 50).Select(i => i.ToString()), aastrRows.Skip(1).Select(r => r[0]));
        }

        [Fact]
        public void NoQualifyingRespondentStopsWithoutArchive()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(20, 6), TestProject.DemographicLines(20));
            var filter = (RespondentFilterInfo)project.RespondentFilterInfo;
            filter.Enabled = true;
            // Value 3 of demographic variable 1 matches no respondent, so the build is empty.
            filter.Filters.Add(new RespondentFilterInfo.RespondentFilter { Variable = 1, Values = new double[] { 3 } });

            // Record.Exception captures the error so the test can still check that no archive
            // exists.
            Exception ex = Record.Exception(() => Estimate(project, Setup(project, 20, 5)));

            Assert.Equal("There were no respondents included in the build.  Please check task filters, respondent filters, and conditional dependent variables.", ex.Message);
            Assert.Empty(Archives(project));
        }

        [Fact]
        public void SecondEstimationInTheSameMinuteGetsItsOwnArchive()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(20, 6));
            IModel model = Setup(project, 20, 5);

            Estimate(project, model);
            // Both runs can fall within the same minute.
            Estimate(project, model);

            string[] astrLabels = Archives(project).Select(Path.GetFileNameWithoutExtension).ToArray();
            Assert.Equal(2, astrLabels.Length);
            // Either the second name is the first plus " (2)", or the names differ from the start.
            // The joined names appear in the failure message.
            Assert.True(astrLabels[1] == astrLabels[0] + " (2)" || !astrLabels[1].StartsWith(astrLabels[0]), string.Join(" | ", astrLabels));
        }
    }
}
