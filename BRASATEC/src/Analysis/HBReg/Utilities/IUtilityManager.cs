namespace BRASATEC.Analysis.HBReg.Utilities
{
    /// <summary>
    /// Keeps the archives of a project's estimation results.
    /// </summary>
    public interface IUtilityManager
    {
        string DefaultProjectIDFile { get; }
        string DefaultSettingsFile { get; }
        string RequestUniqueArchiveLabel(string strLabel);
        UtilityArchive CreateArchive(string strLabel);
        void UpdateStatus();
    }
}
