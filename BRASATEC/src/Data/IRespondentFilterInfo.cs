using System.Collections.Generic;

namespace BRASATEC.Data
{
    public interface IRespondentFilterInfo
    {
        bool Enabled { get; }
        /// <summary>
        /// The 1-based demographic variables that the filters test.
        /// </summary>
        IEnumerable<int> FilterVariables { get; }
        /// <summary>
        /// True when the respondent's demographic values pass every filter.
        /// </summary>
        bool IsQualified(double[] adDemographics);
        string GetFilterSummary(bool bIncludeTitle, IDemographicData demographics);
    }
}
