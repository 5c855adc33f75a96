namespace OblaRa.XYScanner.ViewModel
{
    /// <summary>
    /// Mode of the mirror position dialog; Default is the mode that is neither groove nor small
    /// mirror.
    /// </summary>
    public enum MirrorMode
    {
        Default,
        Groove,
        SmallMirror
    }
}
