using BRASATEC.Analysis.HBReg.Build;
using BRASATEC.Data;
using BRASATEC.Data.HB;

namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// Everything one estimation reads: its settings, output options and respondents.
    /// </summary>
    public interface IDataProvider : ISettings
    {
        int BurnInIterations { get; }
        int SavedDrawCount { get; }
        /// <summary>
        /// Keeps every saved draw (for the draws file) instead of running averages.
        /// </summary>
        bool SaveRandomDraws { get; }
        /// <summary>
        /// Draws are saved at every iteration that is a multiple of this; must not be 0.
        /// </summary>
        int SkipDraws { get; }
        int SkipGraph { get; }
        /// <summary>
        /// The log gets a line at every iteration that is a multiple of this.
        /// </summary>
        int SkipPrinting { get; }
        /// <summary>
        /// Rows of two column indices [a, b]; see HBRegEngineImpl.Constrain for their meaning.
        /// </summary>
        int[][] Constraints { get; }
        int PriorDegreesOfFreedom { get; }
        double PriorVariance { get; }
        double TargetAcceptance { get; }
        /// <summary>
        /// 0 picks a time-based seed.
        /// </summary>
        int RandomSeed { get; }
        GraphData GraphData { get; }
        bool CustomPriorCovarianceMatrix { get; }
        IPriorCovarianceMatrixInfo PriorCovarianceMatrixInfo { get; }
        bool CSV { get; }
        bool DRA { get; }
        bool STD { get; }
        bool PRC { get; }
        bool ALP { get; }
        bool COV { get; }
        bool LOG { get; }
        int RespondentCount { get; }
        BuildRespondent GetRespondent(int idx);
        string GetRespondentID(int idx);
    }
}
