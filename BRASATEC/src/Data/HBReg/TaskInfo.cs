namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// A task position within each respondent and whether it is included.
    /// </summary>
    public class TaskInfo
    {
        public string Label { get; set; }
        public bool Include { get; set; }
    }
}
