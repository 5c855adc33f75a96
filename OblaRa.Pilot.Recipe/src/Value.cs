namespace OblaRa.Pilot.Recipe
{
    /// <summary>
    /// Members take implicit values in declaration order, so reordering them changes stored numbers.
    /// </summary>
    public enum Value : int
    {
        Intensity,
        Z,
        LayerCount,
        IntensityAndZ,
        Enabled,
        Disabled,
        External1,
    }
}
