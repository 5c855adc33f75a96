using System.ComponentModel;

namespace OblaRa.XYScanner.Model
{
    /// <summary>
    /// The viewer a recipe opens its results with; ScannerRecipe matches the descriptions. None
    /// (the default) opens nothing.
    /// </summary>
    public enum OpenWithType
    {
        [Description("None")]
        None,
        [Description("OblaRaMap")]
        OblaRaMap,
        [Description("BitmapViewer")]
        BitmapViewer,
        [Description("PcdViewer")]
        PcdViewer,
        [Description("CloudCompare")]
        CloudCompare
    }
}
