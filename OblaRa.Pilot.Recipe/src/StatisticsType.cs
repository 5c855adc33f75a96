namespace OblaRa.Pilot.Recipe
{
    /// <summary>
    /// Values run from 0 in declaration order; insert new members only at the end.
    /// </summary>
    public enum StatisticsType : int
    {
        Min,
        Max,
        Average,
        Median,
        AverageMax10,
        MaxIntensity,
        LastPoint,
        Edge,
        RemoveOutliers,
        None,
        MaxDiffInWindow,
        MaxAbs,
        EdgeDown,
        EdgeUp,
        ISO,
        Render,
        Resonance
    }
}
