namespace BRASATEC.Data.HBReg
{
    /// <summary>
    /// An open data file, read one respondent at a time.
    /// </summary>
    public interface IDataFile
    {
        /// <summary>
        /// False at the end of the file.
        /// </summary>
        bool ReadNextRespondent(out Respondent oRespondent);
        void Close();
    }
}
