/// <summary>
/// Settings of one layer, kept by RecipeViewModel for layers the head parameters do not list. A
/// value type: callers copy it out, change it and store it back.
/// </summary>
internal struct LayerSettings
{
    public double RefractiveIndex;

    public double MaxThickness;

    public int IntensityType;
}
