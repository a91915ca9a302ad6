using System.Collections.Generic;

namespace BRASATEC.Data.HB
{
    public interface IAlphaMatrixInfo
    {
        AlphaMatrixType Type { get; }
        IEnumerable<CovariateVariableInfo> CovariateInfo { get; }

        /// <summary>
        /// A respondent's covariate row: 1 for the intercept, then the included covariates' columns.
        /// </summary>
        double[] CodeCovariates(double[] adDemographics);
        double[] CustomPriorAlphaMeans { get; }
        double[,] CustomPriorAlphaVariances { get; }
    }
}
