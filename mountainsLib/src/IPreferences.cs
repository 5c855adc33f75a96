namespace mountainsLib
{
    /// <summary>
    /// Returned by the control's Preferences property (DispId 32). No caller reads a member of it,
    /// and its interface id is not in these sources, so it is declared empty and is no ComImport
    /// type.
    /// </summary>
    public interface IPreferences
    {
    }
}
