/*
 * Turns respondent task data into coded rows for estimation. Open opens the data file, reads
 * demographics, and checks the respondent filter and the category values of linear and log-linear
 * variables before any respondent is read. GetNextRespondent then reads respondents one at a time
 * from that file. For each respondent it applies the filter and covariate coding, then codes each
 * included task into a row of X with its dependent value in Y. The static helpers walk the model's
 * variable specs in the same order and skip the same specs, so their labels, group sizes and
 * constraint column indexes line up with the columns of those rows. Dispose closes the data file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRASATEC.Analysis.HBReg;
using BRASATEC.Application;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Application.Licensing;
using BRASATEC.Data.HBReg;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.HBReg.Build
{
    /// <summary>
    /// Open sets up an instance with the opened data file and the model inputs. Reading only moves
    /// forward, so each instance yields each respondent once and must be disposed to close the
    /// file.
    /// </summary>
    public class Build : IDisposable
    {
        /// <summary>
        /// Opened in Open from the data source. It holds the read position shared by every
        /// GetNextRespondent overload and is closed by Dispose.
        /// </summary>
        private BRASATEC.Data.HBReg.IDataFile Data;
        /// <summary>
        /// Used both to look up a respondent's demographic values by ID and to tell whether
        /// demographic data exists at all.
        /// </summary>
        private BRASATEC.Data.IDemographicData Demographics;
        /// <summary>
        /// When null, every task of every respondent is included.
        /// </summary>
        private Data.HBReg.ITaskListInfo TaskList;
        private BRASATEC.Data.IRespondentFilterInfo RespFilters;
        private BRASATEC.Data.HB.IAlphaMatrixInfo AlphaMatrix;
        private BRASATEC.Data.HBReg.IVariableInfo VariableInfo;
        private IBuildModelInfoProvider Model;

        /// <summary>
        /// Index into each task's Variables array of the dependent value. It is copied from the
        /// model in Open and stays -1 until then.
        /// </summary>
        private int iDependentVariable = -1;

        /// <summary>
        /// The steps run in this order because the filter check reads DemographicLabels, which is
        /// filled once the demographic file has been read. Any exception after construction
        /// disposes the partly set up instance and rethrows. The caller therefore gets either a
        /// ready instance or an exception, with the data file closed.
        /// </summary>
        public static Build Open(BRASATEC.Data.HBReg.IData data, BRASATEC.Data.IDemographicData demographics,
            BRASATEC.Data.HBReg.ITaskListInfo tasklist, BRASATEC.Data.IRespondentFilterInfo respfilters,
            BRASATEC.Data.HB.IAlphaMatrixInfo alphamatrix, BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model,
            IProgressMeter progress)
        {
            Build oBuild = null;
            try
            {
                oBuild = new Build();
                oBuild.Data = data.OpenDataFile();
                oBuild.Demographics = demographics;
                // The demographic file is read only when data is available. Otherwise
                // GetNextRespondent skips filtering and covariate coding entirely.
                if (demographics.IsDemographicDataAvailable)
                {
                    demographics.ReadDemographicFile(progress);
                }
                oBuild.TaskList = tasklist;
                oBuild.RespFilters = respfilters;

                if (demographics.IsDemographicDataAvailable)
                {
                    if (oBuild.RespFilters != null)
                    {
                        if (oBuild.RespFilters.Enabled)
                        {
                            // Throws when any filter variable index is greater than the number of
                            // demographic labels. For example, with 5 labels a filter on variable
                            // 6 throws while one on variable 5 passes.
                            if (oBuild.RespFilters.FilterVariables.Where(f => f > demographics.DemographicLabels.Count()).Count() > 0)
                            { throw new Exception("A respondent filter is defined for a demographic variable that does not exist in the file."); }
                        }
                    }
                }
                oBuild.AlphaMatrix = alphamatrix;
                oBuild.VariableInfo = varinfo;
                oBuild.Model = model;
                // Cached so every coded task can read its dependent value without asking the model
                // again.
                oBuild.iDependentVariable = model.DependentVariable;

                // Category values are checked up front so a bad setup fails when the build opens,
                // not partway through reading respondents. Specs whose index is -1 are skipped, as
                // in every other loop over the specs.
                for (int i = 0; i < model.VariableSpecCount; i++)
                {
                    int iVariableSpec = -1;
                    AttributeCodingMethod eCodingMethod = AttributeCodingMethod.Linear;
                    model.GetVariableSpec(i, ref iVariableSpec, ref eCodingMethod);
                    if (iVariableSpec != -1)
                    {
                        switch (eCodingMethod)
                        {
                            case AttributeCodingMethod.Linear:
                                // Linear coding needs at least one nonzero category value. A list
                                // of all zeros is reported as uninitialized.
                                if (varinfo.GetVariableCategoryValues(iVariableSpec).Where(d => d != 0).Count() == 0)
                                { throw new Exception(string.Format("The category values for {0} are uninitialized.  Values can be set on the Variables tab.", varinfo.GetVariableLabel(iVariableSpec))); }
                                break;
                            case AttributeCodingMethod.LogLinear:
                                if (varinfo.GetVariableCategoryValues(iVariableSpec).Where(d => d != 0).Count() == 0)
                                { throw new Exception(string.Format("The category values for {0} are uninitialized.  Values can be set on the Variables tab.", varinfo.GetVariableLabel(iVariableSpec))); }
                                // Log-linear coding also forbids negative category values. Zeros
                                // are allowed as long as at least one value is nonzero.
                                if (varinfo.GetVariableCategoryValues(iVariableSpec).Where(d => d < 0).Count() > 0)
                                { throw new Exception(string.Format("The category values for {0} have negative values.  Values for log-linear models may not be negative.", varinfo.GetVariableLabel(iVariableSpec))); }
                                break;
                        }
                    }
                }
                return oBuild;
            }
            catch (Exception)
            {
                // The data file opened above is closed before the error is passed on.
                if (oBuild != null) oBuild.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Get the next respondent's build data as a double[,].
        /// </summary>
        /// <param name="strRespID">Respondent ID.</param>
        /// <param name="aadBuild">Build data. Vertically concatenated respondent design matrix (X) and respondent dependant variable (Y).</param>
        /// <returns>Response from the read.</returns>
        public BuildRespondentResponse GetNextRespondent(ref string strRespID, ref double[,] aadBuild)
        {
            // Reads through the object-returning overload and flattens the result into one matrix.
            // Each row is an X row with the matching Y value appended as the last column; for
            // example, two tasks with 3 coded columns give a 2 x 4 matrix.
            BuildRespondentResponse oResponse = BuildRespondentResponse.OK;
            BuildRespondent oResp = this.GetNextRespondent(ref oResponse);
            // On NoneLeft both ref arguments keep whatever the caller passed in.
            if (oResp == null)
            { return oResponse; }
            strRespID = oResp.ID;
            // A respondent rejected by the filter, or one with no included tasks, has X null. In
            // that case the matrix comes back null while the ID is still set, and the status tells
            // the two cases apart.
            aadBuild = null;
            if (oResp.X != null)
            {
                for (int i = 0; i < oResp.X.RowCount(); i++)
                {
                    double[] adRow = oResp.X[i];
                    if (aadBuild == null)
                    {
                        aadBuild = adRow.ConcatColumn(oResp.Y[i]);
                    }
                    else
                    {
                        // Each later task is appended below the rows gathered so far, keeping task
                        // order.
                        aadBuild = aadBuild.ConcatRows(adRow.ConcatColumn(oResp.Y[i]));
                    }
                }
            }
            return oResponse;
        }

        /// <summary>
        /// Get the next respondent's build data as a BuildRespondent object.
        /// </summary>
        /// <returns>BuildRespondent object.</returns>
        public BuildRespondent GetNextRespondent()
        {
            // Drops the read status. A filtered respondent and one with no included tasks both
            // come back with X null, and only a null return means no respondents are left.
            BuildRespondentResponse oResponse = BuildRespondentResponse.OK;
            return this.GetNextRespondent(ref oResponse);
        }

        /// <summary>
        /// Get the next respondent's build data as a BuildRespondent object.
        /// </summary>
        /// <param name="response">Response from the read.</param>
        /// <returns>BuildRespondent object.</returns>
        public BuildRespondent GetNextRespondent(ref BuildRespondentResponse response)
        {
            BRASATEC.Data.HBReg.Respondent respDataRow;
            // Each call consumes one respondent from the data file. A null return with NoneLeft
            // marks the end of the data.
            if (!Data.ReadNextRespondent(out respDataRow)) { response = BuildRespondentResponse.NoneLeft; return null; }
            try
            {
                BuildRespondent oResp = new BuildRespondent();
                oResp.ID = respDataRow.RespondentID;
                // Every built respondent gets weight 1.
                oResp.Weight = 1;

                if (this.Demographics.IsDemographicDataAvailable)
                {
                    double[] adRespondentDemographicInfo = null;
                    // Demographics are looked up by respondent ID. A hit feeds both the filter
                    // test and covariate coding.
                    if (Demographics.GetRespondent(oResp.ID, out adRespondentDemographicInfo))
                    {
                        if ((this.RespFilters != null) && (this.RespFilters.Enabled))
                        {
                            // A rejected respondent is returned with only ID and weight set and X
                            // and Y null. Callers that skip respondents with null X therefore skip
                            // it too.
                            if (!this.RespFilters.IsQualified(adRespondentDemographicInfo))
                            { response = BuildRespondentResponse.RejectedByRespFilter; return oResp; }
                        }
                        if ((this.AlphaMatrix != null) && (this.AlphaMatrix.Type == BRASATEC.Data.HB.AlphaMatrixType.Covariates))
                        {
                            // Only the covariates alpha matrix type fills Demographics; with any
                            // other type, or none, it stays null.
                            oResp.Demographics = this.AlphaMatrix.CodeCovariates(adRespondentDemographicInfo);
                        }
                    }
                    else
                    {
                        // A respondent missing from the demographics file is allowed. It is an
                        // error only when the filter or covariate coding needs that respondent's
                        // values.
                        bool bDemographicsNeeded = false;
                        if ((this.RespFilters != null) && (this.RespFilters.Enabled))
                        {
                            bDemographicsNeeded = true;
                        }
                        if ((this.AlphaMatrix != null) && (this.AlphaMatrix.Type == BRASATEC.Data.HB.AlphaMatrixType.Covariates))
                        {
                            bDemographicsNeeded = true;
                        }
                        if (bDemographicsNeeded)
                        {
                            throw new Exception(string.Format("A respondent ({0}) could not be found in the demographics file.", respDataRow.RespondentID));
                        }
                    }
                }

                List<double[]> dRows = new List<double[]>();
                List<double> dDepRows = new List<double>();

                // Task indexes here are positions in the respondent's task array, and the task
                // list is asked about each position.
                for (int i = 0; i < respDataRow.Tasks.Length; i++)
                {
                    if ((this.TaskList == null) || (this.TaskList.GetIncludeTask(i)))
                    {
                        BRASATEC.Data.HBReg.Respondent.Task oTask = respDataRow.Tasks[i];
                        List<double> row = new List<double>();
                        // Column order must match CreateVariableLabelList, CreateVariableGroupList
                        // and Code: the constant first, then each spec's columns in spec order.
                        if (Model.IncludeConstant)
                        {
                            row.Add(1);
                        }
                        for (int varIdx = 0; varIdx < this.Model.VariableSpecCount; varIdx++)
                        {
                            AttributeCodingMethod eCodingMethod = AttributeCodingMethod.Linear;
                            int iVariableSpec = -1;
                            Model.GetVariableSpec(varIdx, ref iVariableSpec, ref eCodingMethod);

                            if (iVariableSpec != -1)
                            {
                                switch (eCodingMethod)
                                {
                                    // Metric specs add no column, here or in any of the helpers.
                                    case AttributeCodingMethod.Metric: break;
                                    case AttributeCodingMethod.PartWorth:
                                        // Part-worth values are one-based category numbers, and
                                        // both double.Epsilon and 0 mean missing. A present value
                                        // is made zero-based before coding; for example, category
                                        // 3 is passed as index 2.
                                        if ((oTask.Variables[iVariableSpec] != double.Epsilon) && (oTask.Variables[iVariableSpec] != 0))
                                        {
                                            row.AddRange(IndependentVariableCoder.PartWorth(this.VariableInfo, iVariableSpec, Convert.ToInt32(oTask.Variables[iVariableSpec]) - 1).Select(n => (double)n));
                                        }
                                        else
                                        {
                                            // Missing part-worth data still fills the spec's width
                                            // with zeros, so every row keeps the same column
                                            // count. For example, a variable with 4 categories
                                            // adds 3 zeros.
                                            double[] daUnknown = new double[this.VariableInfo.GetVariableCategoryCount(iVariableSpec) - 1];
                                            row.AddRange(daUnknown);
                                        }
                                        break;
                                    case AttributeCodingMethod.Linear:
                                        // double.Epsilon marks a missing value. Any other value is
                                        // taken as a one-based category and made zero-based before
                                        // coding.
                                        if (oTask.Variables[iVariableSpec] != double.Epsilon)
                                        {
                                            row.Add(IndependentVariableCoder.Linear(this.VariableInfo, iVariableSpec, Convert.ToInt32(oTask.Variables[iVariableSpec]) - 1));
                                        }
                                        else
                                        {
                                            row.Add(0); // If there is no data for this response with this iVariableSpec, give this respondent an average value for this attribute.
                                        }
                                        break;
                                    case AttributeCodingMethod.LogLinear:
                                        // Uses the same missing-value test and zero-based
                                        // conversion as the linear case.
                                        if (oTask.Variables[iVariableSpec] != double.Epsilon)
                                        {
                                            row.Add(IndependentVariableCoder.LogLinear(this.VariableInfo, iVariableSpec, Convert.ToInt32(oTask.Variables[iVariableSpec]) - 1));
                                        }
                                        else
                                        {
                                            row.Add(0); // If there is no data for this response with this iVariableSpec, give this respondent an average value for this attribute.
                                        }
                                        break;
                                    case AttributeCodingMethod.Covariate:
                                        // Covariate values go in as they are, with a missing value
                                        // stored as 0.
                                        if (oTask.Variables[iVariableSpec] != double.Epsilon)
                                        {
                                            row.Add(oTask.Variables[iVariableSpec]);
                                        }
                                        else
                                        {
                                            row.Add(0);
                                        }
                                        break;
                                    default:
                                        throw new Exception("Invalid coding");
                                }
                            }
                        }

                        dRows.Add(row.ToArray());
                        // This check runs after the row has been added, but throwing abandons the
                        // whole respondent, so no partly built respondent reaches the caller.
                        if (oTask.Variables[iDependentVariable] == double.Epsilon)
                        { throw new Exception("A dependent variable value in the data file is missing and there is no applicable conditional dependency on another variable."); }
                        dDepRows.Add(oTask.Variables[iDependentVariable]);
                    }
                }
                // When the task list excludes every task, X and Y stay null and the respondent is
                // still returned with status OK.
                if (dRows.Count > 0)
                {
                    oResp.X = dRows.ToArray();
                    oResp.Y = dDepRows.ToArray();
                }
                response = BuildRespondentResponse.OK;
                return oResp;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Create a list of labels for the columns of a build matrix. Skip variables not serving a purpose for estimation.
        /// </summary>
        /// <param name="varinfo">Variable info model.</param>
        /// <param name="model">Build model.</param>
        /// <returns></returns>
        public static string[] CreateVariableLabelList(BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model)
        {
            // Produces one label per column of a coded row, in the order the rows are built, so an
            // exported header lines up with the values. The constant's label is added directly,
            // without going through the label manager.
            List<string> alVariables = new List<string>();
            UniqueLabelManager oLabels = new UniqueLabelManager();
            if (model.IncludeConstant)
            {
                alVariables.Add("Constant");
            }
            for (int varIdx = 0; varIdx < model.VariableSpecCount; varIdx++)
            {
                int iVariableSpec = -1;
                AttributeCodingMethod eCodingMethod = AttributeCodingMethod.Linear;
                model.GetVariableSpec(varIdx, ref iVariableSpec, ref eCodingMethod);
                if (iVariableSpec != -1)
                {
                    switch (eCodingMethod)
                    {
                        case AttributeCodingMethod.Metric: break;
                        case AttributeCodingMethod.PartWorth:
                            int iCount = varinfo.GetVariableCategoryCount(iVariableSpec) - 1;
                            // A part-worth spec gets category count minus one labels, numbered
                            // from 2. For example, a 4-category variable gives the suffixes _2, _3
                            // and _4.
                            for (int n = 0; n < iCount; n++)
                            {
                                alVariables.Add(oLabels.Uniqueify(string.Format("{0}_{1} [{2}]", varinfo.GetVariableLabel(iVariableSpec), n + 2, eCodingMethod.ToDescription()), true));
                            }
                            break;
                        case AttributeCodingMethod.Linear:
                        case AttributeCodingMethod.LogLinear:
                            alVariables.Add(oLabels.Uniqueify(string.Format("{0} [{1}]", varinfo.GetVariableLabel(iVariableSpec), eCodingMethod.ToDescription()), true));
                            break;
                        case AttributeCodingMethod.Covariate:
                            alVariables.Add(oLabels.Uniqueify(string.Format("{0} [{1}]", varinfo.GetVariableLabel(iVariableSpec), eCodingMethod.ToDescription()), true));
                            break;
                        default:
                            throw new Exception("Invalid coding");
                    }
                }
            }
            return alVariables.ToArray();
        }

        /// <summary>
        /// Create an array of group sizes for the columns of a build matrix. Skip variables not serving a purpose for estimation.
        /// </summary>
        /// <param name="varinfo">Variable info model.</param>
        /// <param name="model">Build model.</param>
        /// <returns></returns>
        public static int[] CreateVariableGroupList(BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model)
        {
            // Each entry is the number of consecutive columns one spec fills in a coded row. For
            // example, a constant, a 4-category part-worth and a linear variable give [1, 3, 1].
            List<int> arGrouping = new List<int>();
            if (model.IncludeConstant)
            {
                arGrouping.Add(1);
            }
            for (int varIdx = 0; varIdx < model.VariableSpecCount; varIdx++)
            {
                int iVariableSpec = -1;
                AttributeCodingMethod eCodingMethod = AttributeCodingMethod.Linear;
                model.GetVariableSpec(varIdx, ref iVariableSpec, ref eCodingMethod);
                if (iVariableSpec != -1)
                {
                    switch (eCodingMethod)
                    {
                        case AttributeCodingMethod.Metric: break;
                        case AttributeCodingMethod.PartWorth: arGrouping.Add(varinfo.GetVariableCategoryCount(iVariableSpec) - 1); break;
                        case AttributeCodingMethod.Linear:
                        case AttributeCodingMethod.LogLinear:
                        case AttributeCodingMethod.Covariate:
                            arGrouping.Add(1);
                            break;
                        default:
                            throw new Exception("Invalid coding");
                    }
                }
            }
            return arGrouping.ToArray();
        }

        /// <summary>
        /// Creates an array (and array of arrays) of the columns (and column pairs) of the build matrix to monotonically constrain.
        /// </summary>
        /// <param name="varinfo">Variable info model.</param>
        /// <param name="model">Build model.</param>
        /// <param name="constraints">Constraint info model.</param>
        /// <returns></returns>
        public static int[][] CreateConstraintList(BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model, BRASATEC.Data.HBReg.IConstraintInfo constraints)
        {
            List<int[]> arConstraints = new List<int[]>();
            // When constraints are disabled, or none of them resolves to a model variable, the
            // result is null rather than an empty array.
            if (constraints.Enabled)
            {
                int[] arGrouping = Build.CreateVariableGroupList(varinfo, model);
                // arStart holds each group's first column as a running sum of the group sizes. For
                // example, grouping [1, 3, 1] gives starts [0, 1, 4].
                int[] arStart = new int[arGrouping.Length];
                for (int i = 1; i < arStart.Length; i++)
                {
                    arStart[i] = arStart[i - 1] + arGrouping[i - 1];
                }

                // Spec IDs are listed in group order so a constraint's variable ID maps to a group
                // index. The constant takes Guid.Empty's string so the later positions stay
                // aligned with arGrouping and arStart.
                List<string> variables = new List<string>();
                if (model.IncludeConstant)
                {
                    variables.Add(Guid.Empty.ToString());
                }
                for (int varIdx = 0; varIdx < model.VariableSpecCount; varIdx++)
                {
                    int iVariableSpec = -1;
                    AttributeCodingMethod eCodingMethod = AttributeCodingMethod.PartWorth;
                    model.GetVariableSpec(varIdx, ref iVariableSpec, ref eCodingMethod);
                    if (eCodingMethod != AttributeCodingMethod.Metric)
                    {
                        variables.Add(model.GetVariableSpecID(varIdx));
                    }
                }

                for (int i = 0; i < constraints.ConstraintCount; i++)
                {
                    Constraint oConstraint = constraints.GetConstraint(i);
                    switch (oConstraint.Type)
                    {
                        case ConstraintType.PartWorth:
                            PartWorthConstraint oPartWorth = oConstraint as PartWorthConstraint;
                            // Constraints on variables that are not in the model are skipped.
                            int iVar = variables.IndexOf(oPartWorth.Variable);
                            if (iVar == -1) { continue; }
                            // Category 0 has no column of its own, so it is written as the negated
                            // group size. Any other category c maps to column start + c - 1. For
                            // example, with start 1 and 3 columns, categories 0 and 2 give {-3,
                            // 2}.
                            if (oPartWorth.Category1 == 0)
                            { arConstraints.Add(new int[] { -1 * arGrouping[iVar], arStart[iVar] + oPartWorth.Category2 - 1 }); }
                            else if (oPartWorth.Category2 == 0)
                            { arConstraints.Add(new int[] { arStart[iVar] + oPartWorth.Category1 - 1, -1 * arGrouping[iVar] }); }
                            else
                            { arConstraints.Add(new int[] { arStart[iVar] + oPartWorth.Category1 - 1, arStart[iVar] + oPartWorth.Category2 - 1 }); }
                            break;
                        case ConstraintType.LinearZero:
                            LinearZeroConstraint oLinearZero = oConstraint as LinearZeroConstraint;
                            int iVar2 = variables.IndexOf(oLinearZero.Variable);
                            if (iVar2 == -1) { continue; }
                            // Pairs the variable's single column with int.MaxValue for
                            // greater-than and with int.MinValue otherwise.
                            int iMax = int.MinValue;
                            if (oLinearZero.Comparator == ConstraintComparator.GreaterThan) { iMax = int.MaxValue; }
                            arConstraints.Add(new int[] { arStart[iVar2], iMax });
                            break;
                        case ConstraintType.TwoLinears:
                            TwoLinearsConstraint oTwoLinears = oConstraint as TwoLinearsConstraint;
                            int iVar3 = variables.IndexOf(oTwoLinears.Variable1);
                            int iVar4 = variables.IndexOf(oTwoLinears.Variable2);
                            // Both variables must be in the model. The pair is ordered with
                            // Variable1 first for greater-than and Variable2 first otherwise; for
                            // example, columns 4 and 5 give {4, 5} or {5, 4}.
                            if (iVar3 != -1 && iVar4 != -1)
                            {
                                if (oTwoLinears.Comparator == ConstraintComparator.GreaterThan)
                                { arConstraints.Add(new int[] { arStart[iVar3], arStart[iVar4] }); }
                                else
                                { arConstraints.Add(new int[] { arStart[iVar4], arStart[iVar3] }); }
                            }
                            break;
                    }
                }
            }
            if (arConstraints.Count > 0)
            { return arConstraints.ToArray(); }
            return null;
        }

        /// <summary>
        /// Compute an estimation of the disk size needed to hold all build data.
        /// </summary>
        /// <param name="data">Data model.</param>
        /// <param name="demographics">Demographic data model.</param>
        /// <param name="tasklist">Task list model.</param>
        /// <param name="respfilters">Respondent filter model.</param>
        /// <param name="alphamatrix">Alpha matrix model.</param>
        /// <param name="varinfo">Variable info model.</param>
        /// <param name="model">Build model.</param>
        /// <param name="license">License for the current seat.</param>
        /// <param name="progress">Progress meter.</param>
        /// <param name="iNumVariables">The maximum number of variables contained in a detectable respondent with tasks.</param>
        /// <param name="iNumBuiltRespondents">The number of respondents that can be built.</param>
        /// <returns></returns>
        public static long EstimateBuildSize(BRASATEC.Data.HBReg.IData data, BRASATEC.Data.IDemographicData demographics,
            BRASATEC.Data.HBReg.ITaskListInfo tasklist, BRASATEC.Data.IRespondentFilterInfo respfilters,
            BRASATEC.Data.HB.IAlphaMatrixInfo alphamatrix, BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model,
            ILicense license, IProgressMeter progress, ref int iNumVariables, ref int iNumBuiltRespondents)
        {
            // Runs a full build pass over the data, so it costs as much as reading every
            // respondent. It sums the serialized sizes of respondents that have at least one task
            // row.
            long iSize = 0;
            try
            {
                // The using block closes the data file even when reading throws.
                using (Build oBuild = Build.Open(data, demographics, tasklist, respfilters, alphamatrix, varinfo, model, progress))
                {
                    BuildRespondent oResp = oBuild.GetNextRespondent();
                    iNumBuiltRespondents = 0;
                    // Counting stops at the licensed respondent limit. For example, with a limit
                    // of 500, only the first 500 built respondents add to the size and the count.
                    int iMaxRespondents = license.GetLimit("MaxRespondents");
                    List<string> RespsWithCovariates = new List<string>();
                    while (oResp != null)
                    {
                        // Filtered respondents and those without included tasks have X null, so
                        // they are neither counted nor sized.
                        if (oResp.X != null)
                        {
                            if (oResp.X.RowCount() > 0)
                            {
                                // iNumVariables is set from the first built respondent only when
                                // the caller passed 0; a nonzero input is kept.
                                if (iNumVariables == 0) { iNumVariables = oResp.X.ColumnCount(); }
                                iSize += oResp.SerializedSize;
                                iNumBuiltRespondents++;
                                if (iNumBuiltRespondents >= iMaxRespondents) { break; }
                            }
                        }
                        oResp = oBuild.GetNextRespondent();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return iSize;
        }

        /// <summary>
        /// Codes one task vector into a row with the same column layout as GetNextRespondent. A
        /// double.Epsilon value is handed to the coder unchanged; any other value is made
        /// zero-based first, so 2 becomes 1. Covariate values are copied as they are.
        /// </summary>
        public static double[] Code(double[] adTask, BRASATEC.Data.HBReg.IVariableInfo varinfo, IBuildModelInfoProvider model)
        {
            List<double> row = new List<double>();
            if (model.IncludeConstant)
            {
                row.Add(1);
            }
            for (int varIdx = 0; varIdx < model.VariableSpecCount; varIdx++)
            {
                int iVariableSpec = -1;
                AttributeCodingMethod eCodingMethod = AttributeCodingMethod.Linear;
                model.GetVariableSpec(varIdx, ref iVariableSpec, ref eCodingMethod);
                if (iVariableSpec != -1)
                {
                    switch (eCodingMethod)
                    {
                        case AttributeCodingMethod.Metric: break;
                        case AttributeCodingMethod.PartWorth:
                            row.AddRange(IndependentVariableCoder.PartWorth(varinfo, iVariableSpec, adTask[iVariableSpec] == double.Epsilon ? double.Epsilon : adTask[iVariableSpec] - 1));
                            break;
                        case AttributeCodingMethod.Linear:
                            row.Add(IndependentVariableCoder.Linear(varinfo, iVariableSpec, adTask[iVariableSpec] == double.Epsilon ? double.Epsilon : adTask[iVariableSpec] - 1));
                            break;
                        case AttributeCodingMethod.LogLinear:
                            row.Add(IndependentVariableCoder.LogLinear(varinfo, iVariableSpec, adTask[iVariableSpec] == double.Epsilon ? double.Epsilon : adTask[iVariableSpec] - 1));
                            break;
                        case AttributeCodingMethod.Covariate:
                            row.Add(adTask[iVariableSpec]);
                            break;
                        default:
                            throw new Exception("Invalid coding");
                    }
                }
            }
            return row.ToArray();
        }

        /// <summary>
        /// Errors from Close are swallowed, so Dispose does not throw. This also keeps Open's error
        /// path from masking the exception it rethrows. Data is null when opening the file itself
        /// failed.
        /// </summary>
        public void Dispose()
        {
            try { if (Data != null) { Data.Close(); } }
            catch { }
        }
    }
}
