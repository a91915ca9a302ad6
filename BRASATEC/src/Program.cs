/*
 * A console entry point that runs one command per call: it creates a project, sets a model, checks
 * for errors, writes a report, previews, exports or estimates. Main matches the command and
 * argument count, opens the project and turns the 1-based dependent number into an index before
 * dispatching to a helper. Exit codes are 0 for success, 1 for any exception or failed step, and 2
 * for usage errors. Create, model and check print the project's or model's errors afterwards
 * through PrintErrors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Analysis.HBReg.Utilities;
using BRASATEC.Application;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data.HB;
using BRASATEC.Data.HBReg;
using BRASATEC.Forms.HBReg;

namespace BRASATEC
{
    /// <summary>
    /// The start: one job per command. Variables are named by the 1-based numbers that create
    /// lists.
    /// </summary>
    public static class Program
    {
        private const string Usage = "Usage: BRASATEC.exe create DATA.csv [DEMOGRAPHICS.csv] | model PROJECT DEPENDENT VAR:CODING... [--covariates N,N...] | check PROJECT | report PROJECT DEPENDENT OUT.html | preview PROJECT DEPENDENT | export PROJECT DEPENDENT OUT.csv | estimate PROJECT DEPENDENT";

        /// <summary>
        /// Windows Forms, which preview uses, needs a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            ApplicationSettings settings = new ApplicationSettings();
            HBRegLicense license = new HBRegLicense();
            try
            {
                string strCommand = args.Length > 0 ? args[0] : string.Empty;
                // Create and check need fewer arguments than the other commands, so they are
                // matched before the length check below.
                if (strCommand == "create" && (args.Length == 2 || args.Length == 3))
                {
                    return Create(args[1], args.Length == 3 ? args[2] : null, settings);
                }
                if (strCommand == "check" && args.Length == 2)
                {
                    return PrintErrors(Open(args[1], settings).QueryErrors().Select(e => e.Text));
                }
                if (args.Length < 3)
                {
                    return PrintUsage();
                }

                // Each remaining command needs a project and a dependent variable, so both are
                // resolved before the command is matched. A bad path or number therefore ends in
                // the catch with exit code 1, even for an unknown command.
                HBRegProject project = Open(args[1], settings);
                int iDependent = ParseVariable(args[2]);
                if (strCommand == "model")
                {
                    // Model takes any number of further arguments. With none, it just clears the
                    // model's specs and saves.
                    return SetModel(project, iDependent, args.Skip(3).ToArray());
                }
                if (strCommand == "preview" && args.Length == 3)
                {
                    BuildPreviewForm form = new BuildPreviewForm();
                    if (!form.Initialize(license, GetModel(project, iDependent), project.DataInfo, project.VariableInfo,
                        project.DemographicData, project.TaskListInfo, project.RespondentFilterInfo))
                    {
                        return 1;
                    }
                    // Blocks until the preview window closes.
                    System.Windows.Forms.Application.Run(form);
                    return 0;
                }
                if (strCommand == "report" && args.Length == 4)
                {
                    // HtmlReport is reached through the concrete Model type, so this cast throws
                    // for any other IModel, which ends with exit code 1.
                    Model model = (Model)GetModel(project, iDependent);
                    File.WriteAllText(args[3], model.HtmlReport(true, Path.GetFileNameWithoutExtension(project.GetProjectFileName()),
                        "Model Report", "HB", DateTime.Now, project.VariableInfo), Encoding.UTF8);
                    return 0;
                }
                if (strCommand == "export" && args.Length == 4)
                {
                    BuildExport.Export(args[3], project.DataInfo, project.DemographicData, project.TaskListInfo, project.RespondentFilterInfo,
                        project.VariableInfo, GetModel(project, iDependent), license, settings, null);
                    return 0;
                }
                if (strCommand == "estimate" && args.Length == 3)
                {
                    return Estimate(project, GetModel(project, iDependent), license, settings);
                }
                return PrintUsage();
            }
            catch (Exception e)
            {
                // Any failure prints only its message and exits with 1, which keeps it apart from
                // the usage exit code 2.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static int PrintUsage()
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        private static int PrintErrors(IEnumerable<string> errors)
        {
            string[] astrErrors = errors.ToArray();
            foreach (string strError in astrErrors)
            {
                Console.WriteLine(strError);
            }
            if (astrErrors.Length == 0)
            {
                Console.WriteLine("There are no errors.");
            }
            // Returns 0 whether or not errors were listed, so the exit code does not show
            // validation errors.
            return 0;
        }

        private static int ParseVariable(string strNumber)
        {
            int iNumber;
            if (!int.TryParse(strNumber, out iNumber) || iNumber < 1)
            {
                throw new ArgumentException(string.Format("'{0}' is not a variable number.", strNumber));
            }
            // Turns the 1-based number shown by create into a 0-based index: "3" gives 2, while
            // "0", "-1" and "x" throw.
            return iNumber - 1;
        }

        private static HBRegProject Open(string strProjectFile, ApplicationSettings settings)
        {
            // A null result means the file was not recognized as a project, and it is turned into
            // an exception for Main.
            HBRegProject project = (HBRegProject)HBRegProject.OpenProject(Path.GetFullPath(strProjectFile), new ConsoleStatus(), null, settings);
            if (project == null)
            {
                throw new Exception(string.Format("'{0}' is not a project file.", strProjectFile));
            }
            return project;
        }

        private static IModel GetModel(HBRegProject project, int iDependent)
        {
            return project.ModelManager.GetModel(iDependent, project.VariableInfo, true);
        }

        private static int Create(string strDataFile, string strDemographicsFile, ApplicationSettings settings)
        {
            // The demographics file is optional; its path is made absolute only when one was
            // given.
            HBRegProject project = (HBRegProject)HBRegProject.Create(Path.GetFullPath(strDataFile),
                strDemographicsFile == null ? null : Path.GetFullPath(strDemographicsFile), new ConsoleStatus(), null, settings);
            project.Save();
            Console.WriteLine("Project: {0}", project.GetProjectFileName());
            Console.WriteLine("Variables:");
            List<Variable> variables = project.Parameters.VariableTable.Variables;
            for (int i = 0; i < variables.Count; i++)
            {
                // Numbers are 1-based, matching what model and the other commands accept. The
                // columns are label, type and category count, for example "   1  Price
                // PriceVariable  4".
                Console.WriteLine("{0,4}  {1}  {2}  {3}", i + 1, variables[i].Label, variables[i].Type, variables[i].Categories.Count);
            }
            if (project.IsCovariateDataAvailable)
            {
                Console.WriteLine("Covariates:");
                int iCovariate = 1;
                foreach (CovariateVariableInfo covariate in project.Covariates)
                {
                    Console.WriteLine("{0,4}  {1}  {2}", iCovariate++, covariate.Label, covariate.Type);
                }
            }
            return PrintErrors(project.QueryErrors().Select(e => e.Text));
        }

        private static int SetModel(HBRegProject project, int iDependent, string[] args)
        {
            IModel model = project.ModelManager.GetModel(iDependent, project.VariableInfo, false);
            // Removing index 0 until none remain clears every existing spec, so the command line
            // replaces the whole model rather than adding to it.
            while (model.VariableSpecCount > 0)
            {
                model.RemoveVariableSpec(0);
            }
            for (int i = 0; i < args.Length; i++)
            {
                // --covariates takes the next argument as a comma list of 1-based covariate
                // numbers, and ++i consumes that list. As the last argument, it falls through to
                // spec parsing and ends in a usage error.
                if (args[i] == "--covariates" && i + 1 < args.Length)
                {
                    int[] aiCovariates = args[++i].Split(',').Select(s => ParseVariable(s)).ToArray();
                    CovariateVariableInfo[] covariates = project.Covariates.ToArray();
                    for (int n = 0; n < covariates.Length; n++)
                    {
                        // Include is set by position in project.Covariates, so 1,3 includes the
                        // first and third covariates and excludes all the others.
                        covariates[n].Include = aiCovariates.Contains(n);
                    }
                    AlphaMatrix alpha = (AlphaMatrix)model.Settings.AlphaMatrixInfo;
                    alpha.Covariates = covariates;
                    alpha.Type = AlphaMatrixType.Covariates;
                    continue;
                }
                string[] astrSpec = args[i].Split(':');
                AttributeCodingMethod eCoding;
                // A spec is VAR:CODING; for example, 4:Linear adds variable index 3 coded Linear.
                // Enum.TryParse is case-sensitive here and also accepts numbers, so CommandCodings
                // is what limits codings to the five listed.
                if (astrSpec.Length != 2 || !Enum.TryParse(astrSpec[1], out eCoding) || !CommandCodings.Contains(eCoding))
                {
                    // Returning here skips the project.Save below for the specs changed so far in
                    // this call.
                    return PrintUsage();
                }
                model.AddVariableSpec(ParseVariable(astrSpec[0]), eCoding);
            }
            // Saved before validation, so an invalid model is still stored and its errors are
            // printed.
            project.Save();
            string[] astrErrors = null;
            project.ModelManager.IsModelValid(iDependent, project.VariableInfo, ref astrErrors);
            return PrintErrors(astrErrors);
        }

        /// <summary>
        /// The only codings the model command accepts.
        /// </summary>
        private static readonly AttributeCodingMethod[] CommandCodings = new AttributeCodingMethod[] {
            AttributeCodingMethod.PartWorth, AttributeCodingMethod.Linear, AttributeCodingMethod.LogLinear,
            AttributeCodingMethod.Covariate, AttributeCodingMethod.Metric };

        private static int Estimate(HBRegProject project, IModel model, HBRegLicense license, ApplicationSettings settings)
        {
            int iNumVariables = 0;
            int iNumRespondents = 0;
            // Fills the respondent and parameter counts through its ref arguments, alongside the
            // returned size.
            long lSize = Build.EstimateBuildSize(project.DataInfo, project.DemographicData, project.TaskListInfo, project.RespondentFilterInfo,
                model.Settings.AlphaMatrixInfo, project.VariableInfo, model, license, null,
                ref iNumVariables, ref iNumRespondents);
            Console.WriteLine("Respondents: {0}  Parameters: {1}  Build size: {2} bytes", iNumRespondents, iNumVariables, lSize);

            ConsoleProgress progress = new ConsoleProgress();
            ModelEstimation.Estimate(model, project, project.UtilityManager, license, settings, new Dictionary<string, long>(), progress);
            Console.WriteLine(progress.Statistics);
            // Any result other than Succeeded prints the last status message and the result, then
            // exits with 1.
            if (progress.Result != EstimationResult.Succeeded)
            {
                Console.Error.WriteLine("{0}{1}The estimation ended: {2}", progress.LastMessage, Environment.NewLine, progress.Result);
                return 1;
            }
            UtilityManager utilities = (UtilityManager)project.UtilityManager;
            // The newest file with the archive extension, by last write time, is reported as the
            // archive. If there is none, Last throws and Main exits with 1.
            Console.WriteLine("Archive: {0}", new DirectoryInfo(utilities.ArchiveFolder).GetFiles("*" + UtilityManager.ArchiveExtension)
                .OrderBy(f => f.LastWriteTimeUtc).Last().FullName);
            return 0;
        }

        /// <summary>
        /// Echoes each status message on its own line; Begin and End do nothing.
        /// </summary>
        private class ConsoleStatus : IStatus
        {
            public void Begin()
            {
            }

            public void SetPosition(int iPosition, string strMsg)
            {
                Console.WriteLine(strMsg);
            }

            public void End()
            {
            }
        }

        /// <summary>
        /// Estimation progress on the console: the status every tenth of the run, the last status,
        /// the statistics and the result kept for the end.
        /// </summary>
        private class ConsoleProgress : IHBProgress
        {
            /// <summary>
            /// Starts below any real tenth, so the first non-empty message always prints.
            /// </summary>
            private int iLastTenth = -1;

            public string LastMessage { get; private set; }
            public string Statistics { get; private set; }
            public EstimationResult Result { get; private set; }

            public void SetStatusMessage(string strMsg, double dFraction)
            {
                LastMessage = strMsg;
                // Fractions are grouped into tenths; 0.37 gives 3. A message prints only when its
                // tenth differs from the last printed one. An empty message neither prints nor
                // moves the tenth, though it still replaces LastMessage.
                int iTenth = (int)(dFraction * 10);
                if (iTenth != iLastTenth && !string.IsNullOrEmpty(strMsg))
                {
                    iLastTenth = iTenth;
                    Console.WriteLine(strMsg);
                }
            }

            public void Start()
            {
            }

            public void SetGraphXScale(int iBurnIn, int iTotal)
            {
            }

            public void SetGraphLegendText(string strTitle, string strX, string strY)
            {
            }

            public void SetVariableLabels(string[] astrLabels)
            {
            }

            public void SetGraphStatistics(string strStatistics)
            {
                Statistics = strStatistics;
            }

            public void SetGraphUtilities(int iIteration, double[] adValues, double[] adSmoothed)
            {
            }

            public bool CheckForCancel()
            {
                // Never asks to cancel, so an estimation runs until it finishes or fails.
                return false;
            }

            public void Finished(EstimationResult result)
            {
                Result = result;
            }
        }
    }
}
