using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Static entry to the framework's message box, as the map view uses it.
    /// </summary>
    internal static class FSMessageBox
    {
        public static FSMessageBoxResult Show(string message, string caption, FSMessageBoxOptions options)
        {
            return MessageService.Show(message, caption, options);
        }
    }
}
