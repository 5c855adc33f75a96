namespace JalteVia.View
{
    /// <summary>
    /// Asked before the main window closes; true lets it close.
    /// </summary>
    public delegate bool CloseRequestHandler();
}
