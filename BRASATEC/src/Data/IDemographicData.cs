using System.Collections.Generic;
using BRASATEC.Application;

namespace BRASATEC.Data
{
    /// <summary>
    /// Optional per-respondent data (covariates and filter variables), by respondent ID.
    /// </summary>
    public interface IDemographicData
    {
        bool IsDemographicDataAvailable { get; }
        void ReadDemographicFile(IProgressMeter progress);
        /// <summary>
        /// The labels of the columns after the ID column.
        /// </summary>
        IEnumerable<string> DemographicLabels { get; }
        /// <summary>
        /// Category count of each column after the ID column; -1 for a continuous variable.
        /// </summary>
        IEnumerable<int> DemographicCategories { get; }
        /// <summary>
        /// The values of the columns after the ID column; false when the ID is not in the file.
        /// </summary>
        bool GetRespondent(string strID, out double[] adValues);
        void SetDemographicFile(string strFile);
    }
}
