namespace JalteVia.View
{
    /// <summary>
    /// The button that answers the Enter key.
    /// </summary>
    public enum FSMessageBoxDefaultButton
    {
        Ok,
        No,
        Cancel
    }
}
