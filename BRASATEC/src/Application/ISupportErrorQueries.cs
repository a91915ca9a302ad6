using System.Collections.Generic;

namespace BRASATEC.Application
{
    /// <summary>
    /// An object that can report what is wrong with it; obj gives context where one is needed.
    /// </summary>
    public interface ISupportErrorQueries
    {
        IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null);
    }
}
