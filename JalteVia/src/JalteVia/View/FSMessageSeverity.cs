namespace JalteVia.View
{
    /// <summary>
    /// How serious a message is; picks the message-box icon when no bitmap is given.
    /// </summary>
    public enum FSMessageSeverity
    {
        Information,
        Warning,
        Error,
        Critical,
        Question
    }
}
