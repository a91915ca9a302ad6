/*
 * Declares a status display that is begun, given a position and message, and then ended.
 */
namespace BRASATEC.Application
{
    public interface IStatus
    {
        void Begin();
        void SetPosition(int iPosition, string strMsg);
        void End();
    }
}
