/*
 * Runs one HB regression estimation for a model and stores its results as a utility archive.
 * Estimate creates a ModelEstimation and fills its labels, groups, constraints, graph data and
 * output-file flags. It then reads respondents from a build into a respondent list and passes the
 * instance to HBRegEngine, which reads everything back through the IDataProvider and ISettings
 * properties. On success, the report, settings, filter summary and any result files are packed
 * into a uniquely named archive, and the temporary result files are deleted afterwards.
 * HBProgressAdapter lets the build report through the same IHBProgress as the engine.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using BRASATEC.Analysis;
using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Analysis.HBReg.Project;
using BRASATEC.Analysis.HBReg.Utilities;

using BRASATEC.Application;
using BRASATEC.Application.Licensing;
using BRASATEC.Data;
using BRASATEC.Data.IO;
using BRASATEC.Data.HBReg;
using BRASATEC.Data.HB;

namespace BRASATEC.Analysis.HBReg.Project
{
    /// <summary>
    /// Adapts IHBProgress to the IProgressMeter interface the build expects. Only cancel checks and
    /// status messages are passed on; Begin, End, SetParameters and EnableVisualProgress do
    /// nothing.
    /// </summary>
    public class HBProgressAdapter : IProgressMeter
    {
        private IHBProgress progress;

        public HBProgressAdapter(IHBProgress progress)
        {
            this.progress = progress;
        }

        void IProgressMeter.Begin()
        {
            
        }

        bool IProgressMeter.CheckForCancel()
        {
            return progress.CheckForCancel();
        }

        bool IProgressMeter.EnableCancel(bool bEnable)
        {
 	        // Reports true whatever bEnable is, and leaves the underlying progress unchanged.
 	        return true;
        }

        void IProgressMeter.EnableVisualProgress(bool bEnable)
        {
 	        
        }

        void IProgressMeter.IncrementPosition(string strMsg)
        {
            progress.SetStatusMessage(strMsg, 0.0);
        }

        void IProgressMeter.SetParameters(int iMin, int iMax, int iIncrement)
        {
        }

        /// <summary>
        /// The position number is dropped, and the message is passed on with a progress fraction of
        /// 0.0, as IncrementPosition does.
        /// </summary>
        void IProgressMeter.SetPosition(int iPosition, string strMsg)
        {
            progress.SetStatusMessage(strMsg, 0.0);
        }

        void IProgressMeter.End()
        {
            
        }
    }

    /// <summary>
    /// Instances are created only inside Estimate, which sets the private state before the engine
    /// reads it. Properties that read Model.Settings do so on each call, so they reflect the
    /// model's settings at that moment.
    /// </summary>
    public class ModelEstimation : IDataProvider, ISettings, IDisposable
    {
        private IHBRegProject Project;
        private IModel Model;
        private Build.Build Build;

        RespondentList<BuildRespondent> lstRespondents;

        /// <summary>
        /// Disposing the instance at the end of the outer using releases the respondent list. An
        /// exception from the build, an empty build, or the engine leaves Estimate early, without
        /// an archive and without the cleanup loop.
        /// </summary>
        public static void Estimate(IModel model, IHBRegProject project,
            IUtilityManager utilities, ILicense license, IApplicationSettings appsettings,
            Dictionary<string, long> dicMemoryRequirements,
            IHBProgress progress)
        {
            using (var adpt = new ModelEstimation())
            {
                adpt.Project = project;
                adpt.Model = model;

                adpt.lstRespondents = new RespondentList<BuildRespondent>();

                // Labels are formatted as CSV fields with the invariant culture. Because Select is
                // lazy, Count() on the next line and every later enumeration run FormatField
                // again.
                adpt.VariableLabels = BRASATEC.Analysis.HBReg.Build.Build.CreateVariableLabelList(adpt.Project.VariableInfo, adpt.Model).Select(
                    s => CSVFile.FormatField(s, System.Globalization.CultureInfo.InvariantCulture, true));
                adpt.VariableCount = adpt.VariableLabels.Count();
                adpt.VariableGroups = BRASATEC.Analysis.HBReg.Build.Build.CreateVariableGroupList(adpt.Project.VariableInfo, adpt.Model);
                adpt.Constraints = BRASATEC.Analysis.HBReg.Build.Build.CreateConstraintList(project.VariableInfo, adpt.Model, model.ConstraintInfo);

                // appsettings must implement both IGraphData and IOptionalFiles. The direct cast
                // throws otherwise, and the as-cast leaves IOpt null, so the next line would
                // throw.
                adpt.GraphData = ((IGraphData)appsettings).GraphData;

                var IOpt = appsettings as IOptionalFiles;

                // These keys match the keys under which the engine's result paths are looked up in
                // dicResults after estimation.
                adpt.CSV = IOpt.GetFileOption("CSV");
                adpt.DRA = IOpt.GetFileOption("DRA");
                adpt.STD = IOpt.GetFileOption("STD");
                adpt.PRC = IOpt.GetFileOption("PRC");
                adpt.ALP = IOpt.GetFileOption("ALP");
                adpt.COV = IOpt.GetFileOption("COV");
                adpt.LOG = IOpt.GetFileOption("LOG");
                
                // The build is stored in adpt.Build as well as the local variable, because the
                // loop below calls GetNextRespondent through the field; the using disposes it when
                // estimation is done.
                using (var build = adpt.Build = BRASATEC.Analysis.HBReg.Build.Build.Open(
                    adpt.Project.DataInfo,
                    adpt.Project.DemographicData,
                    adpt.Project.TaskListInfo,
                    adpt.Project.RespondentFilterInfo,
                    adpt.Model.Settings.AlphaMatrixInfo,
                    adpt.Project.VariableInfo,
                    adpt.Model,
                    new HBProgressAdapter(progress)))
                {
                    {
                        int count = 0;
                        // The loop stops once count reaches the license limit. For example, a
                        // limit of 250 keeps the first 250 usable respondents and reads no
                        // further. A limit of 0 or less still keeps one respondent, because the
                        // check comes after the add.
                        int iMaxRespondents = license.GetLimit("MaxRespondents");

                        using(var writer = adpt.lstRespondents.GetWriter())
                        {
                            BuildRespondent r;

                            while((r = adpt.Build.GetNextRespondent()) != null)
                            {
                                // Respondents with no X matrix, or one with zero rows, are skipped
                                // and not counted toward the limit.
                                if(r.X != null && r.X.RowCount() > 0)
                                {
                                    writer.Add(r);
                                    count++;
                                    if(count >= iMaxRespondents)
                                        break;
                                }
                            }

                            // The check runs inside the writer's using, so the writer is disposed
                            // while the exception propagates.
                            if(count == 0)
                            {
                                throw new System.Exception("There were no respondents included in the build.  Please check task filters, respondent filters, and conditional dependent variables.");
                            }
                        }

                        var dicResults = new Dictionary<String, String>();
                        String strReport = String.Empty;

                        // The engine fills dicResults with result-file paths keyed by file code,
                        // and strReport with the report text. Only a Succeeded result creates an
                        // archive and calls Finished; the cleanup loop below runs either way once
                        // Estimate returns.
                        if (HBRegEngine.Estimate(adpt, progress, ref dicResults, ref strReport) == EstimationResult.Succeeded)
                        {
                            var arcInfo = new UtilityArchiveInfo
                            {
                                Generator = "HB",
                                Project = Path.GetFileNameWithoutExtension(project.GetProjectFileName()),
                                DependentVariable = model.DependentVariable,
                                Created = DateTime.Now
                            };

                            // The name is the dependent variable's label followed by the creation
                            // time: day without a leading zero, abbreviated month, four-digit
                            // year, then 24-hour hours and minutes.
                            string strNameBase = string.Format("{0} {1}", project.VariableInfo.GetVariableLabel(
                                model.DependentVariable), arcInfo.Created.ToString("dMMMyyyy HHmm"));
                            // Removes every character that Path lists as invalid in file names or
                            // paths.
                            strNameBase = new string(strNameBase.Where(c => !Path.GetInvalidFileNameChars().Contains(c) && !Path.GetInvalidPathChars().Contains(c)).ToArray());

                            // Utilities may change the label to keep it distinct from existing
                            // archives.
                            strNameBase = utilities.RequestUniqueArchiveLabel(strNameBase);

                            using (var archive = utilities.CreateArchive(strNameBase))
                            {
                                archive.AddFile(utilities.DefaultProjectIDFile, arcInfo.ToString(), System.Text.Encoding.UTF8);
                                archive.AddFile(utilities.DefaultSettingsFile, model.SerializeModel(), System.Text.Encoding.UTF8);
                                archive.AddFile("report.txt", strReport, System.Text.Encoding.UTF8);

                                var filters = new StringBuilder();
                                filters.AppendLine(adpt.Project.TaskListInfo.GetSummary(true));
                                filters.AppendLine(adpt.Project.RespondentFilterInfo.GetFilterSummary(true, project.DemographicData));
                                archive.AddFile("filters.txt", filters.ToString(), System.Text.Encoding.UTF8);

                                // Each result file is copied in under a fixed name, but only if
                                // the engine reported it and it still exists on disk.
                                if (dicResults.ContainsKey("CSV") && File.Exists(dicResults["CSV"]))
                                {
                                    archive.AddFile(dicResults["CSV"], "point_estimates.csv");
                                }
                                
                                if (dicResults.ContainsKey("DRA") && File.Exists(dicResults["DRA"]))
                                {
                                    archive.AddFile(dicResults["DRA"], "draws.csv");
                                }
                                
                                if (dicResults.ContainsKey("STD") && File.Exists(dicResults["STD"]))
                                {
                                    archive.AddFile(dicResults["STD"], "standard_deviations.csv");
                                }
                                
                                if (dicResults.ContainsKey("PRC") && File.Exists(dicResults["PRC"]))
                                {
                                    archive.AddFile(dicResults["PRC"], "priorcovariances.csv");
                                }
                                
                                if (dicResults.ContainsKey("ALP") && File.Exists(dicResults["ALP"]))
                                {
                                    archive.AddFile(dicResults["ALP"], "alpha.csv");
                                }
                                
                                if (dicResults.ContainsKey("COV") && File.Exists(dicResults["COV"]))
                                {
                                    archive.AddFile(dicResults["COV"], "covariances.csv");
                                }
                                
                                if (dicResults.ContainsKey("LOG") && File.Exists(dicResults["LOG"]))
                                {
                                    archive.AddFile(dicResults["LOG"], "log.txt");
                                }
                                
                                archive.Save();
                            }

                            utilities.UpdateStatus();

                            // Sets the progress to 1.0 with an empty message before reporting
                            // success.
                            progress.SetStatusMessage(string.Empty, 1.0);
                            progress.Finished(EstimationResult.Succeeded);
                        }

                        // Deletes every reported result path, including files not copied into the
                        // archive. Failures are ignored, so a file that cannot be deleted does not
                        // turn a finished estimation into an error.
                        foreach (String strPath in dicResults.Values)
                        {
                            try
                            {
                                File.Delete(strPath);
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        #region IDataProvider Members

        public int BurnInIterations
        {
            get
            {
                return Model.Settings.BurnInIterations;
            }
        }

        public int SavedDrawCount
        {
            get
            {
                return Model.Settings.SavedDrawCount;
            }
        }

        public bool SaveRandomDraws
        {
            get
            {
                return Model.Settings.SaveRandomDraws;
            }
        }

        public int SkipDraws
        {
            get
            {
                return Model.Settings.SkipDraws;
            }
        }

        public int SkipGraph
        {
            get
            {
                return Model.Settings.SkipGraph;
            }
        }

        /// <summary>
        /// The engine's printing skip factor comes from the model's SkipLog setting.
        /// </summary>
        public int SkipPrinting
        {
            get
            {
                return Model.Settings.SkipLog;
            }
        }

        public bool IncludeConstant
        {
            get
            {
                return Model.Settings.IncludeConstant;
            }
        }

        /// <summary>
        /// Set once in Estimate from the model's constraint info.
        /// </summary>
        public int[][] Constraints
        {
            get;
            private set;
        }

        public int PriorDegreesOfFreedom
        {
            get
            {
                return Model.Settings.PriorDegreesOfFreedom;
            }
        }

        public double PriorVariance
        {
            get
            {
                return Model.Settings.PriorVariance;
            }
        }

        public double TargetAcceptance
        {
            get
            {
                return Model.Settings.TargetAcceptance;
            }
        }

        public int RandomSeed
        {
            get
            {
                return Model.Settings.RandomSeed;
            }
        }

        public GraphData GraphData
        {
            get;
            private set;
        }

        public bool CustomPriorCovarianceMatrix
        {
            get
            {
                return Model.Settings.UsePriorCovarianceMatrix;
            }
        }

        public IPriorCovarianceMatrixInfo PriorCovarianceMatrixInfo
        {
            get
            {
                return Model.Settings.PriorCovarianceMatrixInfo;
            }
        }

        public bool CSV
        {
            get;
            private set;
        }

        public bool DRA
        {
            get;
            private set;
        }

        public bool STD
        {
            get;
            private set;
        }

        public bool PRC
        {
            get;
            private set;
        }

        public bool ALP
        {
            get;
            private set;
        }

        public bool COV
        {
            get;
            private set;
        }

        public bool LOG
        {
            get;
            private set;
        }

        #endregion

        #region ISettings Members


        public int VariableCount
        {
            get;
            private set;
        }

        public IEnumerable<string> VariableLabels
        {
            get;
            private set;
        }

        public IEnumerable<int> VariableGroups
        {
            get;
            private set;
        }

        public bool UseCovariates
        {
            get
            {
                return Model.Settings.AlphaMatrixInfo.Type ==
                    AlphaMatrixType.Covariates;
            }
        }

        /// <summary>
        /// Starts at 1 for the intercept. Each included discrete covariate adds NumCategories - 1,
        /// and any other type adds 1. For example, an included discrete covariate with 4 categories
        /// plus an included continuous one gives 1 + 3 + 1 = 5. The count matches the number of
        /// entries CovariateLabels builds for each included covariate.
        /// </summary>
        public int CovariateCount
        {
            get
            {
                int count = 1;

                foreach (CovariateVariableInfo variable in Model.Settings.AlphaMatrixInfo.CovariateInfo)
                {
                    if (variable.Include)
                    {
                        count += variable.Type == CovariateType.Discrete ? (variable.NumCategories - 1) : 1;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Builds labels in the same order that CovariateCount counts them. For example, an
        /// included discrete "Region" with 3 categories gives "Region (1)" and "Region (2)".
        /// </summary>
        public IEnumerable<string> CovariateLabels
        {
            get
            {
                List<string> list = new List<string>();
                list.Add("Intercept");

                foreach (CovariateVariableInfo varInfo in Model.Settings.AlphaMatrixInfo.CovariateInfo)
                {
                    if (varInfo.Include)
                    {
                        int index = 0;
                        int n = varInfo.Type == CovariateType.Discrete ? varInfo.NumCategories - 1 : 1;

                        while (index < n)
                        {
                            if (varInfo.Type == CovariateType.Discrete)
                            {
                                list.Add(string.Format("{0} ({1})", varInfo.Label, index + 1));
                            }
                            else
                            {
                                list.Add(varInfo.Label);
                            }

                            index++;
                        }
                    }
                }

                return list;
            }
        }

        #endregion

        #region IRespondentData Members

        /// <summary>
        /// Valid only after Estimate has created and filled lstRespondents; before that, the field
        /// is null.
        /// </summary>
        public int RespondentCount
        {
            get
            {
                return lstRespondents.Count;
            }
        }

        public BuildRespondent GetRespondent(int idx)
        {
            return lstRespondents[idx];
        }

        public string GetRespondentID(int idx)
        {
            return lstRespondents[idx].ID;
        }

        #endregion

        /// <summary>
        /// Releases only the respondent list; the build is disposed by its own using in Estimate.
        /// </summary>
        public void Dispose()
        {
            if (lstRespondents != null)
            {
                lstRespondents.Dispose();
            }
        }
    }
}
