namespace JalteVia.View
{
    /// <summary>
    /// Extra wishes of the caller; the message box itself reads none of them.
    /// </summary>
    public enum FSMessageBoxSpecialOption
    {
        None,
        DontShowAgainCheckbox,
        OkOnly,
        RestartRequired,
        TopMost
    }
}
