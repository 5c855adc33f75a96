namespace JalteVia.View
{
    /// <summary>
    /// The buttons of a message box (MeasurementEditViewModel asks for style 3, YesNoCancel).
    /// </summary>
    public enum FSMessageBoxStyle
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }
}
