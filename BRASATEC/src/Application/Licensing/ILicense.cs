namespace BRASATEC.Application.Licensing
{
    public interface ILicense
    {
        /// <summary>
        /// The seat's limit of the given name, for example "MaxRespondents".
        /// </summary>
        int GetLimit(string strName);
    }
}
