/*
 * Declares the settings for one HB model, which IModel.Settings returns. Each settable value has a
 * matching read-only default member: int and double settings pair with a SettingDefaults<T>, and
 * flags pair with a plain bool. The alpha-matrix and prior-covariance information come only as
 * get-only objects, with no setter or default member.
 */
using BRASATEC.Data.HB;
using BRASATEC.Application;

namespace BRASATEC.Analysis.HBReg
{
    public interface IHBProjectSettings
    {
        #region Remote Settings
        int BurnInIterations { get; set; }
        SettingDefaults<int> BurnInIterationsDefaults { get; }
        int SavedDrawCount { get; set; }
        SettingDefaults<int> SavedDrawCountDefaults { get; }
        bool SaveRandomDraws { get; set; }
        bool SaveRandomDrawsDefault { get; }
        int SkipDraws { get; set; }
        SettingDefaults<int> SkipDrawsDefaults { get; }
        int SkipGraph { get; set; }
        SettingDefaults<int> SkipGraphDefaults { get; }
        int SkipLog { get; set; }
        SettingDefaults<int> SkipLogDefaults { get; }
        #endregion

        bool IncludeConstant { get; set; }
        bool IncludeConstantDefault { get; }
        double TargetAcceptance { get; set; }
        SettingDefaults<double> TargetAcceptanceDefaults { get; }
        int RandomSeed { get; set; }
        SettingDefaults<int> RandomSeedDefaults { get; }

        IAlphaMatrixInfo AlphaMatrixInfo { get; }
        int PriorDegreesOfFreedom { get; set; }
        SettingDefaults<int> PriorDegreesOfFreedomDefaults { get; }
        double PriorVariance { get; set; }
        SettingDefaults<double> PriorVarianceDefaults { get; }

        /// <summary>
        /// This flag is paired with PriorCovarianceMatrixInfo below, which the interface exposes
        /// whether or not the flag is set.
        /// </summary>
        bool UsePriorCovarianceMatrix { get; set; }
        bool UsePriorCovarianceMatrixDefault { get; }

        IPriorCovarianceMatrixInfo PriorCovarianceMatrixInfo { get; }
    }
}
