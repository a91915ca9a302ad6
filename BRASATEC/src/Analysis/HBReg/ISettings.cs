using System.Collections.Generic;

namespace BRASATEC.Analysis.HBReg
{
    /// <summary>
    /// The shape of a model's estimates: its coded variables and its covariates.
    /// </summary>
    public interface ISettings
    {
        int VariableCount { get; }
        IEnumerable<string> VariableLabels { get; }
        /// <summary>
        /// The number of columns in each variable's group, in column order (a part-worth gives
        /// one group of categories-1 columns).
        /// </summary>
        IEnumerable<int> VariableGroups { get; }
        bool UseCovariates { get; }
        /// <summary>
        /// Columns of the covariate vector, the intercept included.
        /// </summary>
        int CovariateCount { get; }
        IEnumerable<string> CovariateLabels { get; }
    }
}
