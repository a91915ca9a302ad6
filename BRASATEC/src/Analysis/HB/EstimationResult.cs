namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// How an estimation ended. Succeeded is the name the project side uses for Okay.
    /// </summary>
    public enum EstimationResult
    {
        Okay,
        Cancelled,
        Error,
        Succeeded = Okay
    }
}
