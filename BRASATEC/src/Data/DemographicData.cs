using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using BRASATEC.Application;
using BRASATEC.Data.IO;
using BRASATEC.Data.HBReg.Convert;

namespace BRASATEC.Data
{
    /// <summary>
    /// The demographics file: CSV in the settings' culture, a header row of labels, the respondent
    /// ID in the first column and one row per respondent.
    /// </summary>
    public class DemographicData : DirtyEventSource, IDemographicData, ISupportErrorQueries
    {
        public string DemographicsFile { get; set; }

        [XmlIgnore]
        public IApplicationSettings ApplicationSettings { set { oSettings = value; } }

        private IApplicationSettings oSettings;
        private string[] astrLabels;
        private int[] aiCategories;
        private Dictionary<string, double[]> dicRespondents;

        #region IDemographicData Members

        [XmlIgnore]
        public bool IsDemographicDataAvailable
        {
            get { return !string.IsNullOrEmpty(DemographicsFile); }
        }

        /// <summary>
        /// A column of whole numbers of at least 1 is categorical with its largest value as the
        /// category count; any other column is continuous (-1). Blank fields are left out.
        /// </summary>
        public void ReadDemographicFile(IProgressMeter progress)
        {
            if (progress != null)
            {
                progress.SetPosition(0, "Reading the demographics file...");
            }

            using (CSVFileReader reader = CSVFileReader.Open(DemographicsFile, oSettings.CurrentCulture))
            {
                string[] astrFields = DataFile.ReadRecord(reader);
                astrLabels = astrFields == null ? new string[0] : astrFields.Skip(1).ToArray();
                aiCategories = new int[astrLabels.Length];
                dicRespondents = new Dictionary<string, double[]>();

                while ((astrFields = DataFile.ReadRecord(reader)) != null)
                {
                    double[] adValues = astrFields.Skip(1).Select(s => DataFile.ParseField(s, oSettings.CurrentCulture)).ToArray();
                    DataFile.CountCategories(adValues, aiCategories);
                    dicRespondents[astrFields[0].Trim()] = adValues;
                }
            }
            aiCategories = aiCategories.Select(i => i > 0 ? i : -1).ToArray();
        }

        [XmlIgnore]
        public IEnumerable<string> DemographicLabels
        {
            get
            {
                if (dicRespondents == null)
                {
                    ReadDemographicFile(null);
                }
                return astrLabels;
            }
        }

        [XmlIgnore]
        public IEnumerable<int> DemographicCategories
        {
            get
            {
                if (dicRespondents == null)
                {
                    ReadDemographicFile(null);
                }
                return aiCategories;
            }
        }

        public bool GetRespondent(string strID, out double[] adValues)
        {
            if (dicRespondents == null)
            {
                ReadDemographicFile(null);
            }
            return dicRespondents.TryGetValue(strID.Trim(), out adValues);
        }

        /// <summary>
        /// Null or empty means no demographics file. A different file marks the data dirty and is
        /// read again on next need.
        /// </summary>
        public void SetDemographicFile(string strFile)
        {
            if ((strFile ?? string.Empty) != (DemographicsFile ?? string.Empty))
            {
                DemographicsFile = strFile;
                dicRespondents = null;
                SetDirty();
            }
        }

        #endregion

        #region ISupportErrorQueries Members

        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList lstErrors = new ErrorQueryList();
            if (IsDemographicDataAvailable && !File.Exists(DemographicsFile))
            {
                lstErrors.Add("The demographics file '{0}' could not be found.", DemographicsFile);
            }
            return lstErrors;
        }

        #endregion
    }
}
