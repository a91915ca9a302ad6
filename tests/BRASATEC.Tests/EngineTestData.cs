/*
 * Supplies HBRegEngine tests with synthetic regression data and a progress sink. TestProvider
 * builds 30 respondents once in its constructor and serves them by index, along with run settings,
 * labels and groups for a two-column design. Tests change settings through its setters before
 * handing it to the engine. RecordingProgress ignores the display callbacks, answers cancellation
 * from a field, and keeps the final result so tests can assert on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRASATEC.Analysis.HB;
using BRASATEC.Analysis.HBReg;
using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Data;
using BRASATEC.Data.HB;

namespace BRASATEC.Tests
{
    /// <summary>
    /// 30 respondents of 8 tasks each with y = intercept + slope·x + noise, modelled by a constant
    /// and x; short runs with every output file on.
    /// </summary>
    internal class TestProvider : IDataProvider
    {
        private BuildRespondent[] aoRespondents;

        public TestProvider(double dIntercept, double dSlope)
        {
            // The fixed seed gives every run the same respondents and noise.
            Random rnd = new Random(7);

            // Each respondent, R1 to R30, gets 8 rows of [1, x] with x uniform in [−2, 2). Each Y
            // is computed from the same rows plus noise uniform in [−0.2, 0.2). Every ToArray runs
            // at once, so the draws come in a fixed order: a respondent's 8 x values, then its 8
            // noise values.
            aoRespondents = Enumerable.Range(1, 30).Select(i =>
            {
                double[][] aadX = Enumerable.Range(0, 8).Select(t => new double[] { 1, rnd.NextDouble() * 4 - 2 }).ToArray();
                return new BuildRespondent
                {
                    ID = "R" + i,
                    X = aadX,
                    Y = aadX.Select(x => dIntercept + dSlope * x[1] + (rnd.NextDouble() - 0.5) * 0.4).ToArray()
                };
            }).ToArray();
        }

        /// <summary>
        /// These defaults keep runs short: 300 burn-in iterations, then 50 saved draws.
        /// </summary>
        public int BurnInIterations { get; set; } = 300;
        public int SavedDrawCount { get; set; } = 50;
        public bool SaveRandomDraws { get; set; }
        public int SkipDraws { get; set; } = 2;
        public int SkipGraph { get; set; } = 10;
        public int SkipPrinting { get; set; } = 50;
        /// <summary>
        /// Null by default. The sign test sets the pair {1, int.MaxValue}.
        /// </summary>
        public int[][] Constraints { get; set; }
        public int PriorDegreesOfFreedom { get; set; } = 5;
        public double PriorVariance { get; set; } = 2;
        public double TargetAcceptance { get; set; } = 0.3;
        public int RandomSeed { get; set; } = 11;
        public GraphData GraphData { get; set; }
        public bool CustomPriorCovarianceMatrix { get; set; }
        public IPriorCovarianceMatrixInfo PriorCovarianceMatrixInfo { get; set; }
        /// <summary>
        /// Every output file is switched on, so tests can read any of them.
        /// </summary>
        public bool CSV { get; set; } = true;
        public bool DRA { get; set; } = true;
        public bool STD { get; set; } = true;
        public bool PRC { get; set; } = true;
        public bool ALP { get; set; } = true;
        public bool COV { get; set; } = true;
        public bool LOG { get; set; } = true;
        /// <summary>
        /// The index is zero-based into the R1..R30 array.
        /// </summary>
        public int RespondentCount { get { return aoRespondents.Length; } }
        public BuildRespondent GetRespondent(int idx) { return aoRespondents[idx]; }
        public string GetRespondentID(int idx) { return aoRespondents[idx].ID; }
        /// <summary>
        /// Must match the two entries of each X row.
        /// </summary>
        public int VariableCount { get { return 2; } }
        public IEnumerable<string> VariableLabels { get { return new[] { "Constant", "x" }; } }
        public IEnumerable<int> VariableGroups { get { return new[] { 1, 1 }; } }
        /// <summary>
        /// Covariates are off; the count and label describe a single Intercept covariate.
        /// </summary>
        public bool UseCovariates { get { return false; } }
        public int CovariateCount { get { return 1; } }
        public IEnumerable<string> CovariateLabels { get { return new[] { "Intercept" }; } }
    }

    /// <summary>
    /// Answers CheckForCancel with Cancel and records how the run finished.
    /// </summary>
    internal class RecordingProgress : IHBProgress
    {
        /// <summary>
        /// Read on every CheckForCancel call. Setting it to true before the run cancels at the
        /// first check.
        /// </summary>
        public bool Cancel;
        /// <summary>
        /// Stays null until Finished is called.
        /// </summary>
        public EstimationResult? Result;

        public void SetStatusMessage(string strMessage, double dFraction) { }
        public void Start() { }
        public void SetGraphXScale(int iBurnIn, int iTotal) { }
        public void SetGraphLegendText(string strTitle, string strX, string strY) { }
        public void SetVariableLabels(string[] astrLabels) { }
        public void SetGraphStatistics(string strStatistics) { }
        public void SetGraphUtilities(int iIteration, double[] adValues, double[] adSmoothed) { }
        public bool CheckForCancel() { return Cancel; }
        public void Finished(EstimationResult result) { Result = result; }
    }
}
