using System.IO;
using BRASATEC.Application;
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
        private UniqueLabelManager oArchiveLabels;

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
            return oArchiveLabels.Uniqueify(strLabel, false);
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
            oArchiveLabels = new UniqueLabelManager();
            if (Directory.Exists(strFolder))
            {
                foreach (string strFile in Directory.GetFiles(strFolder, "*" + ArchiveExtension))
                {
                    oArchiveLabels.Uniqueify(Path.GetFileNameWithoutExtension(strFile), true);
                }
            }
        }

        #endregion
    }
}
