/*
 * Runs the command-line entry point end to end on the example ratings and demographics files,
 * copied into a fresh temporary folder. The create, model, export and estimate commands run in
 * that order, because each needs the project file or model written by the one before. A successful
 * command returns 0. After that, one model is changed by hand to a prior covariance matrix that
 * should make estimation fail. The test then checks the exit code and the error text. Invalid
 * coding or model arguments must give a non-zero result.
 */
using System;
using System.IO;
using BRASATEC.Analysis.HBReg.Project;
using Xunit;

namespace BRASATEC.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void CommandsRunEachJobOnTheExample()
        {
            string strFolder = TestProject.NewFolder();
            foreach (string strFile in new[] { "ratings.csv", "demographics.csv" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", strFile), Path.Combine(strFolder, strFile));
            }
            // The create command names the project after the data file, with the .hbreg extension,
            // in the same folder.
            string strProject = Path.Combine(strFolder, "ratings.hbreg");

            Assert.Equal(0, Program.Main(new[] { "create", Path.Combine(strFolder, "ratings.csv"), Path.Combine(strFolder, "demographics.csv") }));
            Assert.True(File.Exists(strProject));
            // Each variable is given as "index:coding", and "--covariates" picks the covariate;
            // the saved XML must then hold an included flag.
            Assert.Equal(0, Program.Main(new[] { "model", strProject, "2", "3:PartWorth", "4:PartWorth", "5:Covariate", "--covariates", "1" }));
            Assert.Contains("<Include>true</Include>", File.ReadAllText(strProject));
            Assert.Equal(0, Program.Main(new[] { "export", strProject, "2", Path.Combine(strFolder, "out.csv") }));
            Assert.Equal(161, File.ReadAllLines(Path.Combine(strFolder, "out.csv")).Length);
            Assert.Equal(0, Program.Main(new[] { "estimate", strProject, "2" }));
            // Estimation writes exactly one zip archive into a "ratings Utilities" folder next to
            // the project.
            Assert.Single(Directory.GetFiles(Path.Combine(strFolder, "ratings Utilities"), "*.zip"));

            HBRegProject project = (HBRegProject)HBRegProject.OpenProject(strProject, null, null, TestProject.Settings());
            Model model = (Model)project.ModelManager.GetModel(1, project.VariableInfo, false);
            model.Settings.UsePriorCovarianceMatrix = true;
            model.Settings.XmlPriorCovarianceMatrix.Matrix = new[] { new double[] { 1 } };
            project.Save();
            // Console.Error is swapped for a StringWriter so the message can be checked, and
            // restored in finally so later output is not lost even when the assert throws.
            TextWriter error = Console.Error;
            StringWriter captured = new StringWriter();
            Console.SetError(captured);
            try
            {
                Assert.Equal(1, Program.Main(new[] { "estimate", strProject, "2" }));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("Error: Index was outside the bounds of the array." + Environment.NewLine + "The estimation ended: Error", captured.ToString());

            // Allocation coding is refused by the model command, and estimating with model
            // argument 9 also gives a non-zero exit code.
            Assert.NotEqual(0, Program.Main(new[] { "model", strProject, "2", "3:Allocation" }));
            Assert.NotEqual(0, Program.Main(new[] { "estimate", strProject, "9" }));
        }
    }
}
