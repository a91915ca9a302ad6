/*
 * Gives access to the data by opening a data file for reading.
 */
namespace BRASATEC.Data.HBReg
{
    public interface IData
    {
        IDataFile OpenDataFile();
    }
}
