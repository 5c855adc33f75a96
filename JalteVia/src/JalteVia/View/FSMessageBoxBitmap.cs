namespace JalteVia.View
{
    /// <summary>
    /// The message-box icon; Default takes it from the severity.
    /// </summary>
    public enum FSMessageBoxBitmap
    {
        Default,
        Error,
        Warning,
        Information,
        Question
    }
}
