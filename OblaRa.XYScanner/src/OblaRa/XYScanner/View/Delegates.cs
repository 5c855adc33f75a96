/*
 * Callback signatures the views use to report changes to area, range, zoom, tool, intensity and
 * layout.
 */
namespace OblaRa.XYScanner.View
{
    public delegate void AreaChanged();

    /// <summary>
    /// Carries the 3D view's three angles, its distance and the view point's coordinates.
    /// </summary>
    public delegate void RotationUpdate(double pitch, double yaw, double roll, double distance, double viewPointX, double viewPointY, double viewPointZ);

    public delegate void ResetZoom();

    public delegate void SelectTool(string toolItemName, bool refresh);

    public delegate void FinishAddTool(double left, double top, double right, double bottom, int type);

    public delegate void RangeChanged();

    public delegate void IntensityChanged(bool visible);

    public delegate void GridRootSizeChanged();
}
