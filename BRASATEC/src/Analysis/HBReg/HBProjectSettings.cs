/*
 * Holds the HB estimation settings for one model and exposes them through IHBProjectSettings,
 * where each editable value pairs with a read-only view of its defaults. Each scalar is kept in a
 * setting object that converts to and from its plain value. Every setter goes through SetDirty,
 * which raises DirtyChanged for subscribers. The alpha matrix is the one child object whose own
 * dirty events reach those subscribers. QueryErrors later asks each setting whether it is valid
 * and turns the failures into messages prefixed with the model name.
 */
using System.Xml.Serialization;
using BRASATEC.Application;
using BRASATEC.Data.HB;

namespace BRASATEC.Analysis.HBReg
{
    public class HBProjectSettings : IHBProjectSettings, ISupportDirtyEvents, ISupportErrorQueries
    {
        //Number of iterations to be used before saving the MCMC results.
        IntegerSetting iNumBurnInIterations = new IntegerSetting(10000, 0, 1000000);

        //Number of saved MCMC results to be used.
        IntegerSetting iNumSavedDraws = new IntegerSetting(1000, 1, 1000000);

        //Whether random draws will be saved.
        BooleanSetting bSaveRandomDraws = new BooleanSetting(false);

        //Factor by which to skip saved draws to reduce file size.
        IntegerSetting iSkipDraw = new IntegerSetting(10, 1, 1000);

        //Factor by which to skip saved draws to reduce the memory used to draw graphics.
        IntegerSetting iSkipGraph = new IntegerSetting(10, 1, 1000);

        //Factor by which to skip saved lines in the log file.
        IntegerSetting iSkipLog = new IntegerSetting(100, 1, 100000);

        //Whether to include an intercept.
        BooleanSetting bIncludeConstant = new BooleanSetting(true);

        //The target acceptance rate for determining the parameter rho.
        DoubleSetting dTargetAcceptance = new DoubleSetting(0.3, 0.01, 0.99);

        /// <summary>
        /// Exposed as RandomSeed and reported by QueryErrors as the 'Starting seed'.
        /// </summary>
        IntegerSetting iRandomSeed = new IntegerSetting(1, 0, 10000);

        //Matrix which assigns a relationship between covariates and part-worths.
        AlphaMatrix oAlphaMatrix = new AlphaMatrix();

        /// <summary>
        /// Exposed as PriorDegreesOfFreedom and checked by QueryErrors like the other integer
        /// settings.
        /// </summary>
        IntegerSetting iPriorDegreesOfFreedom = new IntegerSetting(5, 2, 100000);

        DoubleSetting dPriorVariance = new DoubleSetting(1.0, 0.1, 100.0);

        //Defines the covariances between the parameter estimates if they exist.
        PriorCovarianceMatrix oPriorCovarianceMatrix = new PriorCovarianceMatrix();

        /// <summary>
        /// Gives the XML serializer read/write access to the alpha matrix under the element name
        /// AlphaMatrix. Replacing the matrix here does not move handlers that DirtyChanged already
        /// attached to the old matrix, so subscribers should be added after deserialization.
        /// </summary>
        [XmlElement("AlphaMatrix")]
        public AlphaMatrix XmlAlphaMatrix
        {
            get
            {
                return oAlphaMatrix;
            }
            set
            {
                oAlphaMatrix = value;
            }
        }

        /// <summary>
        /// Gives the serializer read/write access to the prior covariance matrix. Replacing it also
        /// replaces UsePriorCovarianceMatrix, because that flag lives in the matrix's Enabled
        /// property.
        /// </summary>
        [XmlElement("PriorCovarianceMatrix")]
        public PriorCovarianceMatrix XmlPriorCovarianceMatrix
        {
            get
            {
                return oPriorCovarianceMatrix;
            }
            set
            {
                oPriorCovarianceMatrix = value;
            }
        }

        #region IHBProjectSettings Members

        /// <summary>
        /// Every scalar property follows this pattern. The getter converts the setting object to
        /// its plain value. The setter compares first and stores only a changed value, so assigning
        /// the same value raises no DirtyChanged event. Setters do no range checking; invalid
        /// values are reported later by QueryErrors through IsValid.
        /// </summary>
        public int BurnInIterations
        {
            get
            {
                return iNumBurnInIterations;
            }
            set
            {
                if (iNumBurnInIterations != value)
                {
                    iNumBurnInIterations.Value = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Returns the Defaults of the same setting object that holds the value, so defaults and
        /// current value cannot drift apart. The other ...Defaults properties work the same way.
        /// </summary>
        public SettingDefaults<int> BurnInIterationsDefaults
        {
            get
            {
                return iNumBurnInIterations.Defaults;
            }
        }

        /// <summary>
        /// Stored in project files under the element name SavedDrawDount.
        /// </summary>
        [XmlElement("SavedDrawDount")]
        public int SavedDrawCount
        {
            get
            {
                return iNumSavedDraws;
            }
            set
            {
                if (iNumSavedDraws != value)
                {
                    iNumSavedDraws.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<int> SavedDrawCountDefaults
        {
            get
            {
                return iNumSavedDraws.Defaults;
            }
        }

        public bool SaveRandomDraws
        {
            get
            {
                return bSaveRandomDraws;
            }
            set
            {
                if (bSaveRandomDraws != value)
                {
                    bSaveRandomDraws.Value = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// A boolean setting exposes a single Default rather than a SettingDefaults object.
        /// </summary>
        public bool SaveRandomDrawsDefault
        {
            get
            {
                return bSaveRandomDraws.Default;
            }
        }

        public int SkipDraws
        {
            get
            {
                return iSkipDraw;
            }
            set
            {
                if (iSkipDraw != value)
                {
                    iSkipDraw.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<int> SkipDrawsDefaults
        {
            get
            {
                return iSkipDraw.Defaults;
            }
        }

        public int SkipGraph
        {
            get
            {
                return iSkipGraph;
            }
            set
            {
                if (iSkipGraph != value)
                {
                    iSkipGraph.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<int> SkipGraphDefaults
        {
            get
            {
                return iSkipGraph.Defaults;
            }
        }

        public int SkipLog
        {
            get
            {
                return iSkipLog;
            }
            set
            {
                if (iSkipLog != value)
                {
                    iSkipLog.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<int> SkipLogDefaults
        {
            get
            {
                return iSkipLog.Defaults;
            }
        }

        public bool IncludeConstant
        {
            get
            {
                return bIncludeConstant;
            }
            set
            {
                if (bIncludeConstant != value)
                {
                    bIncludeConstant.Value = value;
                    SetDirty();
                }
            }
        }

        public bool IncludeConstantDefault
        {
            get
            {
                return bIncludeConstant.Default;
            }
        }

        public double TargetAcceptance
        {
            get
            {
                return dTargetAcceptance;
            }
            set
            {
                if (dTargetAcceptance != value)
                {
                    dTargetAcceptance.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<double> TargetAcceptanceDefaults
        {
            get
            {
                return dTargetAcceptance.Defaults;
            }
        }

        public int RandomSeed
        {
            get
            {
                return iRandomSeed;
            }
            set
            {
                if (iRandomSeed != value)
                {
                    iRandomSeed.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<int> RandomSeedDefaults
        {
            get
            {
                return iRandomSeed.Defaults;
            }
        }

        /// <summary>
        /// Returns the same object as XmlAlphaMatrix, but typed to the read-only info interface.
        /// </summary>
        public IAlphaMatrixInfo AlphaMatrixInfo
        {
            get
            {
                return oAlphaMatrix;
            }
        }

        public int PriorDegreesOfFreedom
        {
            get
            {
                return iPriorDegreesOfFreedom;
            }
            set
            {
                if (iPriorDegreesOfFreedom != value)
                {
                    iPriorDegreesOfFreedom.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<int> PriorDegreesOfFreedomDefaults
        {
            get
            {
                return iPriorDegreesOfFreedom.Defaults;
            }
        }

        public double PriorVariance
        {
            get
            {
                return dPriorVariance;
            }
            set
            {
                if (dPriorVariance != value)
                {
                    dPriorVariance.Value = value;
                    SetDirty();
                }
            }
        }

        public SettingDefaults<double> PriorVarianceDefaults
        {
            get
            {
                return dPriorVariance.Defaults;
            }
        }

        public IPriorCovarianceMatrixInfo PriorCovarianceMatrixInfo
        {
            get
            {
                return oPriorCovarianceMatrix;
            }
        }

        /// <summary>
        /// Unlike the other flags, this one is kept in the matrix's Enabled property, not in a
        /// setting object of its own.
        /// </summary>
        public bool UsePriorCovarianceMatrix
        {
            get
            {
                return oPriorCovarianceMatrix.Enabled;
            }
            set
            {
                if (value != oPriorCovarianceMatrix.Enabled)
                {
                    oPriorCovarianceMatrix.Enabled = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Fixed at false, because this flag has no setting object to hold a default.
        /// </summary>
        public bool UsePriorCovarianceMatrixDefault
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region ISupportDirtyEvents Members

        /// <summary>
        /// Each handler is attached both to this object's private event and to the alpha matrix's
        /// event. Dirty notifications from the matrix therefore reach the same subscribers, but
        /// they do not set IsDirty here. Remove mirrors add, so a handler must be removed through
        /// this event to leave both lists.
        /// </summary>
        public event DirtyEventHandler DirtyChanged
        {
            add
            {
                eventDirtyChanged += value;
                oAlphaMatrix.DirtyChanged += value;
            }
            remove
            {
                eventDirtyChanged -= value;
                oAlphaMatrix.DirtyChanged -= value;
            }
        }

        /// <summary>
        /// Excluded from serialization, so a deserialized object starts clean.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get
            {
                return bIsDirty;
            }
        }

        /// <summary>
        /// Raises the event on every call, even if the object was already dirty. The conditional
        /// always picks DirtyEventArgs.Dirty, because the flag was set just before.
        /// </summary>
        public void SetDirty()
        {
            bIsDirty = true;
            if (eventDirtyChanged != null)
            {
                eventDirtyChanged(this, bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty);
            }
        }

        /// <summary>
        /// Clears only this object's flag; the alpha matrix's own state is left as it is.
        /// </summary>
        public void ClearDirty()
        {
            bIsDirty = false;
            if (eventDirtyChanged != null)
            {
                eventDirtyChanged(this, bIsDirty ? DirtyEventArgs.Dirty : DirtyEventArgs.NotDirty);
            }
        }

        /// <summary>
        /// Private backing event for the custom DirtyChanged accessors; it is null until the first
        /// handler is added.
        /// </summary>
        private event DirtyEventHandler eventDirtyChanged;
        private bool bIsDirty = false;

        #endregion


        #region ISupportErrorQueries Members

        /// <summary>
        /// obj is cast to string, so any other non-null type throws InvalidCastException. Nine
        /// settings are checked; the two boolean settings and the prior covariance matrix are not.
        /// Problems are collected rather than thrown, and an empty result means every checked item
        /// passed.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            string modelName = (string)obj;

            ErrorQueryList lstErrors = new ErrorQueryList();

            if (!iNumBurnInIterations.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Number of iterations before using results' is invalid.", modelName);
            }

            if (!iNumSavedDraws.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Number of draws to be used for each respondent' is invalid.", modelName);
            }

            if (!iSkipDraw.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Skip factor for saving random draws' is invalid.", modelName);
            }

            if (!iSkipGraph.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Skip factor for displaying in graph' is invalid.", modelName);
            }

            if (!iSkipLog.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Skip factor for printing in log file' is invalid.", modelName);
            }

            if (!iPriorDegreesOfFreedom.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Prior degrees of freedom' is invalid.", modelName);
            }

            if (!dPriorVariance.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Prior variance' is invalid.", modelName);
            }

            if (!dTargetAcceptance.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Target acceptance' is invalid.", modelName);
            }

            if (!iRandomSeed.IsValid)
            {
                lstErrors.Add("Model '{0}': The 'Starting seed' is invalid.", modelName);
            }

            // The alpha matrix reports its own problems; each one is re-added with the model name
            // in front, so all messages share one format.
            var alphaErrors = oAlphaMatrix.QueryErrors();

            foreach (var e in alphaErrors)
            {
                lstErrors.Add("Model '{0}': {1}", modelName, e.Text);
            }

            return lstErrors;
        }

        #endregion
    }
}
