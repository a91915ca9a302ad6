using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BRASATEC.Application;

namespace BRASATEC.Data.HB
{
    /// <summary>
    /// The upper-level model: an intercept only, the intercept with covariates from the demographic
    /// data, or a custom prior for alpha.
    /// </summary>
    public class AlphaMatrix : DirtyEventSource, IAlphaMatrixInfo, ISupportErrorQueries
    {
        private AlphaMatrixType eType = AlphaMatrixType.None;
        private CovariateVariableInfo[] aCovariates = new CovariateVariableInfo[0];

        /// <summary>
        /// One entry per demographic variable, in the demographic data's column order; those with
        /// Include set are coded.
        /// </summary>
        public CovariateVariableInfo[] Covariates
        {
            get
            {
                return aCovariates;
            }
            set
            {
                if (value != aCovariates)
                {
                    aCovariates = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// The custom prior variances by rows, as XML holds them.
        /// </summary>
        [XmlArray("CustomPriorAlphaVariances")]
        public double[][] XmlCustomPriorAlphaVariances { get; set; }

        #region IAlphaMatrixInfo Members

        public AlphaMatrixType Type
        {
            get
            {
                return eType;
            }
            set
            {
                if (value != eType)
                {
                    eType = value;
                    SetDirty();
                }
            }
        }

        [XmlIgnore]
        public IEnumerable<CovariateVariableInfo> CovariateInfo
        {
            get
            {
                return aCovariates;
            }
        }

        /// <summary>
        /// adDemographics[i] is covariate i's value. A categorical covariate of n categories gives
        /// indicators for categories 1..n-1 (category n is the reference, all zeros); a continuous
        /// one gives its value.
        /// </summary>
        public double[] CodeCovariates(double[] adDemographics)
        {
            List<double> lstCoded = new List<double> { 1 };
            for (int i = 0; i < aCovariates.Length; i++)
            {
                if (!aCovariates[i].Include)
                {
                    continue;
                }
                if (aCovariates[i].Type == CovariateType.Categorical)
                {
                    for (int iCategory = 1; iCategory < aCovariates[i].NumCategories; iCategory++)
                    {
                        lstCoded.Add(adDemographics[i] == iCategory ? 1 : 0);
                    }
                }
                else
                {
                    lstCoded.Add(adDemographics[i]);
                }
            }
            return lstCoded.ToArray();
        }

        public double[] CustomPriorAlphaMeans { get; set; }

        [XmlIgnore]
        public double[,] CustomPriorAlphaVariances
        {
            get
            {
                return MatrixConversion.ToRectangular(XmlCustomPriorAlphaVariances);
            }
        }

        #endregion

        #region ISupportErrorQueries Members

        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList lstErrors = new ErrorQueryList();
            if (eType == AlphaMatrixType.Covariates && !aCovariates.Any(c => c.Include))
            {
                lstErrors.Add("The alpha matrix uses covariates, but no covariate is included.");
            }
            return lstErrors;
        }

        #endregion
    }
}
