using System.Globalization;

namespace OblaRa.XYScanner.View.Converters
{
    public class MicrosecondsToUnitConverter
    {
        /// <summary>
        /// Reads a time in microseconds, with or without a trailing "µs" or "us". Text that is not
        /// a number gives NaN.
        /// </summary>
        public double ParseMicroseconds(string text)
        {
            string number = text.Trim();
            if (number.EndsWith("µs") || number.EndsWith("us"))
                number = number.Substring(0, number.Length - 2).Trim();
            return double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) ? value : double.NaN;
        }
    }
}
