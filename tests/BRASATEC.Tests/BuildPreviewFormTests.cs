/*
 * Drives BuildPreviewForm over a generated test project. The tests read the form's private sheet,
 * label and buttons by reflection and check the coded rows shown for respondent 1. They then step
 * forward and back with the toolbar buttons. A data file holding only its header line must make
 * Initialize return false and leave the label reporting that no respondent is selected.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Data.Conjoint;
using BRASATEC.Forms.HBReg;
using FarPoint.Win.Spread;

namespace BRASATEC.Tests
{
    public class BuildPreviewFormTests
    {
        /// <summary>
        /// Reads a private instance field by name; if that field is renamed, GetField returns null
        /// and the test throws NullReferenceException.
        /// </summary>
        private static T Field<T>(BuildPreviewForm form, string strName)
        {
            return (T)typeof(BuildPreviewForm).GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Model 1 gets variable 2 as part-worth and variable 3 as covariate before the form sees
        /// it, and the five column headers asserted below follow from these specs.
        /// </summary>
        private static bool Initialize(BuildPreviewForm form, HBRegProject project)
        {
            IModel model = project.ModelManager.GetModel(1, project.VariableInfo, false);
            model.AddVariableSpec(2, AttributeCodingMethod.PartWorth);
            model.AddVariableSpec(3, AttributeCodingMethod.Covariate);
            return form.Initialize(new HBRegLicense(), model, project.DataInfo, project.VariableInfo,
                project.DemographicData, project.TaskListInfo, project.RespondentFilterInfo);
        }

        [Fact]
        public void ShowsCodedRowsAndStepsThroughRespondents()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(3, 4));
            using (BuildPreviewForm form = new BuildPreviewForm())
            {
                Assert.True(Initialize(form, project));
                SheetView sheet = Field<SheetView>(form, "sheetData");
                ToolStripLabel label = Field<ToolStripLabel>(form, "tslRespondent");
                // The raw lines are split again to get expected values. Index 0 is the header, so
                // with four tasks each, respondent 1 owns indices 1 to 4 and respondent 2 starts
                // at 5.
                string[] astrData = TestProject.DataLines(3, 4).ToArray();

                Assert.Equal("Respondent: 1", label.Text);
                Assert.Equal(5, sheet.ColumnCount);
                Assert.Equal(new object[] { "Constant", "A_2 [Part-Worth]", "A_3 [Part-Worth]", "X [Covariate]", "Response" },
                    Enumerable.Range(0, 5).Select(i => sheet.ColumnHeader.Cells.Get(0, i).Value));
                Assert.Equal(4, sheet.RowCount);
                Assert.Equal("2", sheet.RowHeader.Cells.Get(1, 0).Value);
                Assert.Equal(System.Drawing.Color.Azure, sheet.Rows[1].BackColor);
                // The second task of respondent 1 has A = 2 and the X and Y of its data row.
                string[] astrTask2 = astrData[2].Split(',');
                // Response comes from field 1 and the covariate from field 3 of the split line,
                // and A = 2 codes as 1 and 0 in the two part-worth columns.
                Assert.Equal(new object[] { 1.0, 1.0, 0.0, double.Parse(astrTask2[3]), double.Parse(astrTask2[1]) },
                    Enumerable.Range(0, 5).Select(j => sheet.Cells[1, j].Value));

                Field<ToolStripButton>(form, "tsbtNext").PerformClick();
                Assert.Equal("Respondent: 2", label.Text);
                Assert.Equal(double.Parse(astrData[5].Split(',')[1]), sheet.Cells[0, 4].Value);

                Field<ToolStripButton>(form, "tsbtPrevious").PerformClick();
                Assert.Equal("Respondent: 1", label.Text);
                Assert.Equal(double.Parse(astrData[1].Split(',')[1]), sheet.Cells[0, 4].Value);
            }
        }

        [Fact]
        public void DataFileWithoutRespondentsFailsToInitialize()
        {
            HBRegProject project = TestProject.Create(TestProject.DataLines(1, 3));
            System.IO.File.WriteAllText(project.Parameters.HBRegData.DataFile, "ID,Y,A,X\n");
            // Closes the message box that reports the failure.
            using (Timer timer = new Timer { Interval = 200, Enabled = true })
            using (BuildPreviewForm form = new BuildPreviewForm())
            {
                // Tick still fires while the message box runs its own message loop. Closing every
                // open form except the one under test lets Initialize return.
                timer.Tick += (sender, e) => { foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) { box.Close(); } };
                Assert.False(Initialize(form, project));
                Assert.Equal("No respondent selected", Field<ToolStripLabel>(form, "tslRespondent").Text);
            }
        }
    }
}
