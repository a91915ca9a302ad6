using System.Globalization;

namespace BRASATEC.Application
{
    public interface IApplicationSettings
    {
        /// <summary>
        /// The culture in which data files are read and written.
        /// </summary>
        CultureInfo CurrentCulture { get; }
    }
}
