using System.Windows.Forms;

namespace BRASATEC.Application
{
    /// <summary>
    /// Asks the user a question and returns the answer.
    /// </summary>
    public interface IInterfaceRequest
    {
        DialogResult Request(string strMessage, string strCaption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }
}
