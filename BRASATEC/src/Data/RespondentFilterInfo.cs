/*
 * Holds the respondent filters and an enabled flag. It tests a respondent's demographic values
 * against every filter, writes a text summary and lists setup errors. IsQualified itself ignores
 * Enabled, so the caller decides whether filtering is on. QueryErrors checks the filters only
 * while they are enabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using BRASATEC.Application;

namespace BRASATEC.Data
{
    public class RespondentFilterInfo : DirtyEventSource, IRespondentFilterInfo, ISupportErrorQueries
    {
        /// <summary>
        /// A respondent passes when its value of the 1-based demographic Variable is one of Values.
        /// </summary>
        public class RespondentFilter
        {
            public int Variable { get; set; }
            public double[] Values { get; set; }
        }

        public bool Enabled { get; set; }

        public List<RespondentFilter> Filters = new List<RespondentFilter>();

        #region IRespondentFilterInfo Members

        [XmlIgnore]
        public IEnumerable<int> FilterVariables
        {
            // Not serialized, and derived from Filters each time it is enumerated.
            get { return Filters.Select(f => f.Variable); }
        }

        public bool IsQualified(double[] adDemographics)
        {
            // Filter variables are 1-based, hence the -1. Values match by exact double equality.
            // With no filters, All returns true, so every respondent qualifies. For example, a
            // filter on variable 2 with values {1, 3} passes a respondent whose second demographic
            // value is 3.
            return Filters.All(f => f.Values.Contains(adDemographics[f.Variable - 1]));
        }

        /// <summary>
        /// One line per filter, e.g. "Region is 1 or 3". Filters apply only when enabled and a
        /// demographics file is set, as Build applies them.
        /// </summary>
        public string GetFilterSummary(bool bIncludeTitle, IDemographicData demographics)
        {
            StringBuilder sb = new StringBuilder();
            if (bIncludeTitle)
            {
                sb.AppendLine("Respondent Filters");
            }
            // Every one of these conditions falls back to the same single line, so the summary
            // does not say which one applied.
            if (!Enabled || Filters.Count == 0 || demographics == null || !demographics.IsDemographicDataAvailable)
            {
                sb.AppendLine("No respondent filters are applied.");
            }
            else
            {
                string[] astrLabels = demographics.DemographicLabels.ToArray();
                foreach (RespondentFilter f in Filters)
                {
                    // Values are joined with their default formatting. A filter on variable 2 with
                    // values {1, 3}, and labels Age and Region, prints Region is 1 or 3.
                    sb.AppendLine("{0} is {1}", astrLabels[f.Variable - 1], string.Join(" or ", f.Values));
                }
            }
            return sb.ToString();
        }

        #endregion

        #region ISupportErrorQueries Members

        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            ErrorQueryList lstErrors = new ErrorQueryList();
            if (Enabled)
            {
                foreach (RespondentFilter f in Filters)
                {
                    // A filter with no variable gets only this message, even when its values are
                    // also missing.
                    if (f.Variable < 1)
                    {
                        lstErrors.Add("A respondent filter does not name a demographic variable.");
                    }
                    else if (f.Values == null || f.Values.Length == 0)
                    {
                        lstErrors.Add("The respondent filter on demographic variable {0} does not name any values.", f.Variable);
                    }
                }
            }
            return lstErrors;
        }

        #endregion
    }
}
