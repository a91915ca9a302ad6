using System;
using System.Collections.Generic;
using BRASATEC.Data.HB;

namespace BRASATEC.Analysis.HBReg.Utilities
{
    /// <summary>
    /// The demographic variables that an alpha matrix can use as covariates.
    /// </summary>
    public interface ICovariateInfoProvider
    {
        bool IsCovariateDataAvailable { get; }
        IEnumerable<CovariateVariableInfo> Covariates { get; }
        event EventHandler CovariateDataChanged;
    }
}
