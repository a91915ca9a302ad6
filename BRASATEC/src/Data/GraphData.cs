namespace BRASATEC.Data
{
    /// <summary>
    /// What the progress graph shows: the smoothed mean betas, or the current draw's.
    /// </summary>
    public enum GraphData
    {
        SmoothedAverage,
        CurrentDraw
    }

    public interface IGraphData
    {
        GraphData GraphData { get; }
    }
}
