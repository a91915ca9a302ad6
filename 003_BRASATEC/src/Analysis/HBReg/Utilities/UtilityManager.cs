using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRASATEC.Data.HBReg;

namespace BRASATEC.Analysis.HBReg.Utilities
{
    /// <summary>
    /// Keeps a project's archives as zip files in one folder beside the project file, named
    /// "PROJECT Utilities".
    /// </summary>
    public class UtilityManager : IUtilityManager
    {
        public const string ArchiveExtension = ".zip";

        private string strFolder;
        private HashSet<string> setArchiveLabels = new HashSet<string>();

        public UtilityManager(string strProjectName, string strProjectFolder, IVariableInfo varinfo)
        {
            strFolder = Path.Combine(strProjectFolder, strProjectName + " Utilities");
            UpdateStatus();
        }

        public string ArchiveFolder { get { return strFolder; } }

        #region IUtilityManager Members

        public string DefaultProjectIDFile { get { return "project.id"; } }

        public string DefaultSettingsFile { get { return "settings.xml"; } }

        /// <summary>
        /// The label, or the label with a number added when an archive of that label exists, for
        /// example "Rating 1Mar2026 1200 (2)".
        /// </summary>
        public string RequestUniqueArchiveLabel(string strLabel)
        {
            string strUnique = strLabel;
            for (int i = 2; setArchiveLabels.Contains(strUnique); i++)
            {
                strUnique = string.Format("{0} ({1})", strLabel, i);
            }
            return strUnique;
        }

        public UtilityArchive CreateArchive(string strLabel)
        {
            Directory.CreateDirectory(strFolder);
            return new UtilityArchive(Path.Combine(strFolder, strLabel + ArchiveExtension));
        }

        /// <summary>
        /// Reads again which archives exist.
        /// </summary>
        public void UpdateStatus()
        {
            setArchiveLabels.Clear();
            if (Directory.Exists(strFolder))
            {
                setArchiveLabels.UnionWith(Directory.GetFiles(strFolder, "*" + ArchiveExtension).Select(f => Path.GetFileNameWithoutExtension(f)));
            }
        }

        #endregion
    }
}
