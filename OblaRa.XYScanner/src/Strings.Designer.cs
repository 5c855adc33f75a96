using System.Resources;

/// <summary>
/// Texts of Strings.resx, one property a key.
/// </summary>
internal class Strings
{
    private static readonly ResourceManager resourceManager = new ResourceManager("OblaRa.XYScanner.Strings", typeof(Strings).Assembly);

    internal static string CalibrationPresetSaveAs => resourceManager.GetString("CalibrationPresetSaveAs");

    internal static string Name => resourceManager.GetString("Name");

    internal static string TimePattern11 => resourceManager.GetString("TimePattern11");

    internal static string TimePattern12 => resourceManager.GetString("TimePattern12");

    internal static string TimePattern13 => resourceManager.GetString("TimePattern13");

    internal static string TimePattern21 => resourceManager.GetString("TimePattern21");

    internal static string TimePattern22 => resourceManager.GetString("TimePattern22");

    internal static string TimePattern23 => resourceManager.GetString("TimePattern23");

    internal static string TimePattern31 => resourceManager.GetString("TimePattern31");

    internal static string TimePattern32 => resourceManager.GetString("TimePattern32");

    internal static string TimePattern33 => resourceManager.GetString("TimePattern33");
}
