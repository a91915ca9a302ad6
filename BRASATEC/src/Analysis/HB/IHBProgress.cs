namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// What an estimation reports while it runs: status text, the parameter graph and its
    /// statistics, and whether the user asked to cancel.
    /// </summary>
    public interface IHBProgress
    {
        /// <param name="dFraction">Completed share of the current step, from 0 to 1.</param>
        void SetStatusMessage(string strMessage, double dFraction);
        void Start();
        void SetGraphXScale(int iBurnInIterations, int iTotalIterations);
        void SetGraphLegendText(string strTitle, string strXAxis, string strYAxis);
        void SetVariableLabels(string[] astrLabels);
        void SetGraphStatistics(string strStatistics);
        void SetGraphUtilities(int iIteration, double[] adValues, double[] adSmoothedValues);
        bool CheckForCancel();
        void Finished(EstimationResult result);
    }
}
