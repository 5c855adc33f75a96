/*
 * Both methods copy alpha, red, green and blue byte for byte, so a round trip gives back the same
 * colour.
 */
namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Conversions between the WinForms (System.Drawing) and WPF colour types.
    /// </summary>
    internal static class ColorExtensions
    {
        /// <summary>
        /// Alpha is passed explicitly, so transparency survives the conversion.
        /// </summary>
        public static System.Windows.Media.Color ToWpfColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Drawing.Color ToWinFormsColor(this System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
