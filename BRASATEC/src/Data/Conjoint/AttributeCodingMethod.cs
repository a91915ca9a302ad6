using System.ComponentModel;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// How an independent variable is coded into the design matrix.
    /// </summary>
    public enum AttributeCodingMethod
    {
        [Description("Linear")]
        Linear,
        [Description("Log-Linear")]
        LogLinear,
        [Description("Metric")]
        Metric,
        [Description("Part-Worth")]
        PartWorth,
        [Description("Covariate")]
        Covariate,
        [Description("Allocation")]
        Allocation,
        [Description("Price Continuous")]
        PriceContinuous,
        [Description("Excluded")]
        IgnoredAttribute
    }
}
