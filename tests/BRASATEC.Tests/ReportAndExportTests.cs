/*
 * Checks the two text outputs of a model: its HTML report and its CSV export of the coded design.
 * The report test builds a model with part-worth and linear variables, two constraints and one
 * included covariate. It then looks for exact HTML fragments. The export test uses German culture
 * settings, so separators and decimals follow that culture. It also excludes one task, which shows
 * how rows and task numbers are written.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Application;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Data.HBReg;
using Xunit;

namespace BRASATEC.Tests
{
    public class ReportAndExportTests
    {
        [Fact]
        public void HtmlReportShowsVariablesSettingsConstraintsAndCovariates()
        {
            HBRegProject p = TestProject.Create(TestProject.DataLines(2, 3), TestProject.DemographicLines(2));
            Model m = (Model)p.ModelManager.GetModel(1, p.VariableInfo, false);
            m.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            m.AddVariableSpec(3, AttributeCodingMethod.Linear);
            m.Settings.BurnInIterations = 2000;
            m.XmlConstraints.XmlConstraints = new Constraint[]
            {
                new PartWorthConstraint { Variable = m.GetVariableSpecID(0), Category1 = 2, Category2 = 1 },
                new LinearZeroConstraint { Variable = m.GetVariableSpecID(1), Comparator = ConstraintComparator.LessThan },
            };
            m.XmlConstraints.Enabled = true;
            m.Settings.XmlAlphaMatrix.Type = AlphaMatrixType.Covariates;
            m.Settings.XmlAlphaMatrix.Covariates = p.Covariates.ToArray();
            m.Settings.XmlAlphaMatrix.Covariates[1].Include = true;

            string strHtml = m.HtmlReport(true, "data", "Y 1Jan2024 1200", "HB", new DateTime(2024, 1, 1), p.VariableInfo);

            Assert.StartsWith("<html>", strHtml);
            Assert.Contains("<h1>Y 1Jan2024 1200</h1>", strHtml);
            Assert.Contains("<h1>Dependent Variable: Y</h1>", strHtml);
            // The report lists a Constant row with coding N/A before the chosen variables.
            Assert.Contains("<tr><td>Constant</td><td>N/A</td></tr>", strHtml);
            Assert.Contains("<tr><td>A</td><td>Part-Worth</td></tr>", strHtml);
            Assert.Contains("<tr><td>X</td><td>Linear</td></tr>", strHtml);
            Assert.Contains("Number of iterations before using results: 2000<br>", strHtml);
            Assert.Contains("Prior degrees of freedom: 5<br>", strHtml);
            // Category indexes are shown one higher in the labels: Category1 = 2 becomes A_3 and
            // Category2 = 1 becomes A_2, with Category1 on the greater side.
            Assert.Contains("A_3 > A_2<br>", strHtml);
            Assert.Contains("X < 0<br>", strHtml);
            Assert.Contains("&nbsp;&nbsp;Income [Continuous]<br>", strHtml);
            // Only included covariates are listed, so Income appears and Region does not appear
            // anywhere.
            Assert.DoesNotContain("Region", strHtml);
        }

        [Fact]
        public void ExportWritesHeaderAndOneRowPerIncludedTaskInTheSettingsCulture()
        {
            CultureInfo de = CultureInfo.GetCultureInfo("de-DE");
            // The export uses the culture's list separator, so the test first confirms that de-DE
            // gives ";" and uses decimal commas in the data.
            Assert.Equal(";", de.TextInfo.ListSeparator);
            string strFolder = TestProject.NewFolder();
            string strData = TestProject.Write(strFolder, "data.csv", new[] { "ID;Y;A;X", "1;5,5;1;0,5", "1;6;2;1,5", "1;7,25;3;2" });
            var settings = new ApplicationSettings { CurrentCulture = de };
            var p = (HBRegProject)HBRegProject.Create(strData, null, null, null, settings);
            Model m = (Model)p.ModelManager.GetModel(1, p.VariableInfo, false);
            m.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            m.AddVariableSpec(3, AttributeCodingMethod.Covariate);
            p.Parameters.HBRegData.TaskInfoList[1].Include = false;
            string strFile = Path.Combine(strFolder, "export.csv");

            BuildExport.Export(strFile, p.DataInfo, p.DemographicData, p.TaskListInfo, p.RespondentFilterInfo, p.VariableInfo, m, new HBRegLicense(), settings, null);

            // Category 1 of A is left out, so A = 1 gives 0;0 and A = 3 gives 0;1. X is written
            // raw as a covariate. Task 2 is excluded, so the third data row is written with Task =
            // 2, which counts written rows rather than the original position.
            Assert.Equal(new[]
            {
                "Respondent;Task;Constant;A_2 [Part-Worth];A_3 [Part-Worth];X [Covariate];Response",
                "1;1;1;0;0;0,5;5,5",
                "1;2;1;0;1;2;7,25",
            }, File.ReadAllLines(strFile));
        }
    }
}
