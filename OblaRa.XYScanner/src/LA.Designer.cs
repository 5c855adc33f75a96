using System.Resources;

/// <summary>
/// Texts of LA.resx, one property a key.
/// </summary>
internal class LA
{
    private static readonly ResourceManager resourceManager = new ResourceManager("OblaRa.XYScanner.LA", typeof(LA).Assembly);

    internal static string TOOLTIP_TM_XAXIS => resourceManager.GetString("TOOLTIP_TM_XAXIS");

    internal static string TOOLTIP_TM_YAXIS => resourceManager.GetString("TOOLTIP_TM_YAXIS");

    internal static string UI_SELECT_MINIDOC => resourceManager.GetString("UI_SELECT_MINIDOC");

    internal static string UI_SETTINGS => resourceManager.GetString("UI_SETTINGS");
}
