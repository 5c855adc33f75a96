namespace JalteVia.View
{
    /// <summary>
    /// The button that closed the message box; None when it was closed otherwise. Yes is 1:
    /// MeasurementEditViewModel waits for result 1 from a YesNoCancel box.
    /// </summary>
    public enum FSMessageBoxResult
    {
        None,
        Yes,
        No,
        Cancel,
        Ok
    }
}
