/*
 * Declares a progress reporter that is set to a range, moved by position or by steps with a
 * message, bracketed by Begin and End, and can be checked for cancellation.
 */
namespace BRASATEC.Application
{
    public interface IProgressMeter
    {
        void Begin();
        bool CheckForCancel();
        bool EnableCancel(bool bEnable);
        void EnableVisualProgress(bool bEnable);
        void IncrementPosition(string strMsg);
        void SetParameters(int iMin, int iMax, int iIncrement);
        void SetPosition(int iPosition, string strMsg);
        void End();
    }
}
