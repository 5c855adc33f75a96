using System.Resources;

namespace JalteVia.XYScanner.Language
{
    /// <summary>
    /// Texts of the calibration views (Strings.resx), one property a key.
    /// </summary>
    internal class Strings
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("JalteVia.XYScanner.Language.Strings", typeof(Strings).Assembly);

        internal static string PreviousWidth3D => resourceManager.GetString("PreviousWidth3D");

        internal static string Width3D => resourceManager.GetString("Width3D");

        internal static string XPosition => resourceManager.GetString("XPosition");

        internal static string YPosition => resourceManager.GetString("YPosition");

        internal static string Z0Calibration => resourceManager.GetString("Z0Calibration");

        internal static string ZPosition => resourceManager.GetString("ZPosition");
    }
}
