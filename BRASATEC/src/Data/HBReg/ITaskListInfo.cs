namespace BRASATEC.Data.HBReg
{
    public interface ITaskListInfo
    {
        /// <summary>
        /// Whether the task at this 0-based position within a respondent is used.
        /// </summary>
        bool GetIncludeTask(int iPosition);
        string GetSummary(bool bIncludeTitle);
    }
}
