namespace BRASATEC.Application
{
    public interface IOptionalFiles
    {
        /// <summary>
        /// Whether the output file of the given key ("CSV", "DRA", "STD", "PRC", "ALP", "COV",
        /// "LOG") is written.
        /// </summary>
        bool GetFileOption(string strKey);
    }
}
