namespace OblaRa.XYScanner.ViewModel
{
    /// <summary>
    /// Which surface ScanViewModel.ApplySurface detects; not the recipe library's SurfaceType.
    /// </summary>
    public enum SurfaceType
    {
        All,
        Brightest,
        Top,
        Bottom
    }
}
