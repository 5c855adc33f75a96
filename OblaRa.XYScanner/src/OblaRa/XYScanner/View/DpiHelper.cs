using System;
using System.Windows;

namespace OblaRa.XYScanner.View
{
    internal static class DpiHelper
    {
        /// <summary>
        /// Converts a point in device-independent units (1/96 inch) into screen pixels at the
        /// system DPI.
        /// </summary>
        public static Point DipToPx(Point dip)
        {
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return new Point(dip.X * graphics.DpiX / 96.0, dip.Y * graphics.DpiY / 96.0);
            }
        }
    }
}
