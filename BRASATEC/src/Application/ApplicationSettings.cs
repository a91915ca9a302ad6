using System.Collections.Generic;
using System.Globalization;
using BRASATEC.Data;

namespace BRASATEC.Application
{
    /// <summary>
    /// The program's settings: the culture of data files, what the progress graph shows and which
    /// optional output files an estimation writes (all of them unless set otherwise).
    /// </summary>
    public class ApplicationSettings : IApplicationSettings, IGraphData, IOptionalFiles
    {
        private Dictionary<string, bool> dicFileOptions = new Dictionary<string, bool>();

        public ApplicationSettings()
        {
            CurrentCulture = CultureInfo.CurrentCulture;
        }

        #region IApplicationSettings Members

        public CultureInfo CurrentCulture { get; set; }

        #endregion

        #region IGraphData Members

        public GraphData GraphData { get; set; }

        #endregion

        #region IOptionalFiles Members

        public bool GetFileOption(string strKey)
        {
            bool bOption;
            return !dicFileOptions.TryGetValue(strKey, out bOption) || bOption;
        }

        public void SetFileOption(string strKey, bool bOption)
        {
            dicFileOptions[strKey] = bOption;
        }

        #endregion
    }
}
