namespace JalteVia.View
{
    /// <summary>
    /// The shell's state; Busy shows the wait cursor.
    /// </summary>
    public enum ApplicationState
    {
        Normal,
        Busy
    }
}
