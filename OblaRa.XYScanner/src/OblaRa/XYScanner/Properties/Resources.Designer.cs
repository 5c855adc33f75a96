using System.Resources;

namespace OblaRa.XYScanner.Properties
{
    /// <summary>
    /// Texts of Resources.resx, one property a key.
    /// </summary>
    internal class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("OblaRa.XYScanner.Properties.Resources", typeof(Resources).Assembly);

        internal static string AboutBox => resourceManager.GetString("AboutBox");

        internal static string AddNewJob => resourceManager.GetString("AddNewJob");

        internal static string CalibratingXYPosition => resourceManager.GetString("CalibratingXYPosition");

        internal static string CopyVersionToClipboard => resourceManager.GetString("CopyVersionToClipboard");

        internal static string Job_name_default => resourceManager.GetString("Job_name_default");

        internal static string SampleSelectMt_clear => resourceManager.GetString("SampleSelectMt_clear");

        internal static string SampleSelectMt_opaque => resourceManager.GetString("SampleSelectMt_opaque");

        internal static string SampleSelectMt_semi_translucent => resourceManager.GetString("SampleSelectMt_semi_translucent");

        internal static string SampleSelectMt_shiny => resourceManager.GetString("SampleSelectMt_shiny");

        internal static string SampleSelectMt_spiky => resourceManager.GetString("SampleSelectMt_spiky");

        internal static string SampleSelectSN_high => resourceManager.GetString("SampleSelectSN_high");

        internal static string SampleSelectSN_normal => resourceManager.GetString("SampleSelectSN_normal");

        internal static string XyAnalysis => resourceManager.GetString("XyAnalysis");
    }
}
