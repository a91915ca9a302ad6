/*
 * Checks how a project reads its data and demographics files, how save, save-as and reopen keep
 * its settings, and what validation errors it reports. Each test builds a saved project on disk
 * through TestProject. It then changes the parameters, the model or the settings in memory. Then
 * it compares the project's answers with exact labels, types, paths and error texts.
 */
using System;
using System.IO;
using System.Linq;

using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Data.HBReg;
using Xunit;

namespace BRASATEC.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void CreateReadsVariablesTasksAndCovariates()
        {
            // Respondent 3 has a fifth row, so there are five task positions.
            HBRegProject project = TestProject.Create(TestProject.DataLines(3, 4).Concat(new[] { "3,2.5,1,0.25" }), TestProject.DemographicLines(3));
            // The header row gives the labels. A decimal column such as Y or X becomes a
            // PriceVariable, the integer column A with values 1..3 becomes an Attribute with three
            // categories, and ID is ignored.
            VariableTable table = project.Parameters.VariableTable;

            Assert.Equal(Path.ChangeExtension(project.Parameters.HBRegData.DataFile, ".hbreg"), project.GetProjectFileName());
            Assert.Equal(new[] { "ID", "Y", "A", "X" }, table.Variables.Select(v => v.Label));
            Assert.Equal(new[] { VariableType.IgnoredAttribute, VariableType.PriceVariable, VariableType.Attribute, VariableType.PriceVariable }, table.Variables.Select(v => v.Type).ToArray());
            Assert.Equal(new[] { 0, 0, 3, 0 }, Enumerable.Range(0, 4).Select(table.GetVariableCategoryCount));
            // There is one task per row position, up to the longest respondent, so the extra row
            // for respondent 3 adds "Task 5" for every respondent.
            Assert.Equal(new[] { "Task 1", "Task 2", "Task 3", "Task 4", "Task 5" }, project.Parameters.HBRegData.TaskInfoList.Select(t => t.Label));

            CovariateVariableInfo[] covariates = project.Covariates.ToArray();
            // Region holds the integers 1..2, so it becomes categorical with two categories;
            // Income holds decimals, so it becomes continuous.
            Assert.Equal(new[] { "Region", "Income" }, covariates.Select(c => c.Label));
            Assert.Equal(new[] { CovariateType.Categorical, CovariateType.Continuous }, covariates.Select(c => c.Type).ToArray());
            Assert.Equal(2, covariates[0].NumCategories);

            // Skip(1) drops the header, so the variables get generated "Variable n" labels, and
            // with no demographics file Covariates stays null.
            HBRegProject plain = TestProject.Create(TestProject.DataLines(2, 3).Skip(1));
            Assert.Equal(new[] { "Variable 1", "Variable 2", "Variable 3", "Variable 4" }, plain.Parameters.VariableTable.Variables.Select(v => v.Label));
            Assert.Equal(3, plain.VariableInfo.GetVariableCategoryCount(2));
            Assert.Null(plain.Covariates);

            string strText = TestProject.Write(TestProject.NewFolder(), "data.txt", TestProject.DataLines(1, 1));
            // A data.txt file holding a header and a single row is refused with a plain Exception
            // carrying this exact message.
            Assert.Equal("The data file is invalid.", Assert.Throws<Exception>(() => HBRegProject.Create(strText, null, null, null, TestProject.Settings())).Message);
        }

        [Fact]
        public void SaveAsAndOpenKeepEverything()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(4, 3), TestProject.DemographicLines(4));
            string strData = project.Parameters.HBRegData.DataFile;
            project.SetNotes("Wave 2");
            project.Parameters.HBRegData.TaskInfoList[1].Include = false;
            project.Parameters.RespondentFilterList.Enabled = true;
            project.Parameters.RespondentFilterList.Filters.Add(new RespondentFilterInfo.RespondentFilter { Variable = 1, Values = new double[] { 2 } });

            Model model = (Model)project.ModelManager.GetModel(1, project.VariableInfo, false);
            model.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            model.AddVariableSpec(3, AttributeCodingMethod.Linear);
            model.Settings.BurnInIterations = 500;
            ((ConstraintInfo)model.ConstraintInfo).Enabled = true;
            model.XmlConstraints.XmlConstraints = new Constraint[] { new PartWorthConstraint { Variable = model.GetVariableSpecID(0), Category1 = 1, Category2 = 2 } };
            model.Settings.XmlAlphaMatrix.Type = AlphaMatrixType.Covariates;
            model.Settings.XmlAlphaMatrix.Covariates = project.Covariates.ToArray();
            model.Settings.XmlAlphaMatrix.Covariates[0].Include = true;
            model.Settings.UsePriorCovarianceMatrix = true;
            model.Settings.XmlPriorCovarianceMatrix.Matrix = new[] { new double[] { 2, 1 }, new double[] { 1, 3 } };

            // The "sub" folder does not exist yet, so the first SaveAs fails. The saved file lies
            // one level below the data, which is why the stored paths start with "..".
            string strFile = Path.Combine(project.GetProjectPath(), "sub", "copy.hbreg");
            // A write that fails leaves the paths absolute in memory.
            Assert.Throws<DirectoryNotFoundException>(() => project.SaveAs(strFile));
            Assert.Equal(strData, project.Parameters.HBRegData.DataFile);
            Directory.CreateDirectory(Path.GetDirectoryName(strFile));
            // Once the folder exists the save succeeds. Only the written XML holds relative paths,
            // and the path in memory stays absolute.
            Assert.False(project.SaveAs(strFile));
            Assert.Equal(strData, project.Parameters.HBRegData.DataFile);
            string strXml = File.ReadAllText(strFile);
            Assert.Contains("<DataFile>" + Path.Combine("..", "data.csv") + "</DataFile>", strXml);
            Assert.Contains("<DemographicsFile>" + Path.Combine("..", "demographics.csv") + "</DemographicsFile>", strXml);

            // On open, the relative paths are resolved against the project file's folder back to
            // the original absolute paths. The project comes back not dirty, with task 2 still
            // excluded and the filter still on.
            HBRegProject opened = (HBRegProject)HBRegProject.OpenProject(strFile, null, null, TestProject.Settings());
            HBRegProjectParams_v1_0_0 p = opened.Parameters;
            Assert.False(opened.IsDirty);
            Assert.Equal("Wave 2", opened.GetNotes());
            Assert.Equal(strData, p.HBRegData.DataFile);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(strData), "demographics.csv"), p.DemographicData.DemographicsFile);
            Assert.Equal(new[] { "ID", "Y", "A", "X" }, p.VariableTable.Variables.Select(v => v.Label));
            Assert.Equal(3, opened.VariableInfo.GetVariableCategoryCount(2));
            Assert.Equal(new[] { true, false, true }, p.HBRegData.TaskInfoList.Select(t => t.Include));
            Assert.True(opened.UseRespondentFilter);
            Assert.Equal(new double[] { 2 }, p.RespondentFilterList.Filters.Single().Values);

            Model loaded = (Model)opened.ModelManager.GetModel(1, opened.VariableInfo, false);
            int iVariable = -1;
            AttributeCodingMethod eCoding = AttributeCodingMethod.Allocation;
            // GetVariableSpec fills both ref arguments for spec 1; the asserts show it comes back
            // as variable 3 with Linear coding.
            loaded.GetVariableSpec(1, ref iVariable, ref eCoding);
            Assert.Equal(2, loaded.VariableSpecCount);
            Assert.Equal(3, iVariable);
            Assert.Equal(AttributeCodingMethod.Linear, eCoding);
            Assert.Equal(500, loaded.Settings.BurnInIterations);
            Assert.True(loaded.ConstraintInfo.Enabled);
            PartWorthConstraint constraint = (PartWorthConstraint)loaded.ConstraintInfo.GetConstraint(0);
            // The constraint keeps the spec ID it was given, not the variable index, so it still
            // points at the first spec after reload.
            Assert.Equal(model.GetVariableSpecID(0), constraint.Variable);
            Assert.Equal(2, constraint.Category2);
            Assert.Equal(AlphaMatrixType.Covariates, loaded.Settings.AlphaMatrixInfo.Type);
            Assert.Equal(new[] { true, false }, loaded.Settings.AlphaMatrixInfo.CovariateInfo.Select(c => c.Include));
            // Only Region is included, so the coded row has two values and the Income value 30.5
            // does not appear in it.
            Assert.Equal(new double[] { 1, 1 }, loaded.Settings.AlphaMatrixInfo.CodeCovariates(new double[] { 1, 30.5 }));
            Assert.True(loaded.Settings.UsePriorCovarianceMatrix);
            // The jagged matrix stored in the XML comes back as a rectangular two-dimensional
            // array with the same entries.
            Assert.Equal(new double[,] { { 2, 1 }, { 1, 3 } }, loaded.Settings.PriorCovarianceMatrixInfo.GetPriorCovarianceMatrix());
        }

        [Fact]
        public void QueryErrorsReportsModelAndSettingFaults()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(2, 3));
            string[] astrErrors = null;

            // A fresh, saved project with an empty model has no project-level errors. Only model
            // validation reports the missing independent variables.
            Assert.Empty(project.QueryErrors());
            Assert.False(project.ModelManager.IsModelValid(1, project.VariableInfo, ref astrErrors));
            Assert.StartsWith("No independent variables have been specified", astrErrors.Single());

            Model model = (Model)project.ModelManager.GetModel(1, project.VariableInfo, false);
            // Variable 1 is Y, the dependent variable itself, so it does not count as an
            // independent variable. The edit also makes the project unsaved, which adds the second
            // error.
            model.AddVariableSpec(1);
            Assert.Equal(new[] { "The model for 'Y' does not have an independent variable chosen.", "The project has not been saved." }, project.QueryErrors().Select(e => e.Text));

            model.SetVariableSpec(0, 3, AttributeCodingMethod.IgnoredAttribute);
            model.Settings.BurnInIterations = -1;
            model.Settings.XmlAlphaMatrix.Type = AlphaMatrixType.Covariates;
            // Errors are collected rather than stopped at the first one. The three faults (all
            // specs ignored, burn-in of -1, covariate alpha matrix with no covariate included)
            // come back in this order.
            Assert.False(project.ModelManager.IsModelValid(1, project.VariableInfo, ref astrErrors));
            Assert.Equal(new[]
            {
                "The model for 'Y' has all independent variables set to excluded.",
                "Model 'Y': The 'Number of iterations before using results' is invalid.",
                "Model 'Y': The alpha matrix uses covariates, but no covariate is included."
            }, astrErrors);

            model.SetVariableSpecCoding(0, AttributeCodingMethod.Linear);
            model.Settings.BurnInIterations = 0;
            model.Settings.XmlAlphaMatrix.Type = AlphaMatrixType.None;
            model.Settings.UsePriorCovarianceMatrix = true;
            model.Settings.XmlPriorCovarianceMatrix.Matrix = new[] { new double[] { 1 } };
            Assert.False(project.ModelManager.IsModelValid(1, project.VariableInfo, ref astrErrors));
            // With one linear variable the prior must be 2 by 2, so a 1 by 1 matrix is the only
            // error left.
            Assert.Equal("The prior covariance matrix requires 2 rows and columns, but currently has 1.", astrErrors.Single());

            model.Settings.XmlPriorCovarianceMatrix.Matrix = new[] { new double[] { 1, 0 }, new double[] { 0, 1 } };
            Assert.True(project.ModelManager.IsModelValid(1, project.VariableInfo, ref astrErrors));
            // Saving clears the unsaved-project error, so the list is empty again.
            project.Save();
            Assert.Empty(project.QueryErrors());
        }
    }
}
