namespace JalteVia.View
{
    /// <summary>
    /// Where a docked view is placed beside the main window.
    /// </summary>
    public enum Anchor
    {
        Left,
        Right,
        Bottom
    }
}
