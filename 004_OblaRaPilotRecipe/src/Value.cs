namespace OblaRa.Pilot.Recipe
{
    /// <summary>
    /// Members take implicit values 0 to 3, so reordering them changes stored numbers.
    /// </summary>
    public enum Value : int
    {
        Intensity,
        Z,
        LayerCount,
        IntensityAndZ,
    }
}
