/// <summary>
/// Maps a value between min and max onto a blue, cyan, green, yellow, red ramp made of four equal
/// bands, and reads a value back from such a color. Values outside the range are clamped first.
/// Example: min 0, max 100 and value 10 falls in the first band, giving G = 0.4 and the color (0,
/// 102, 255).
/// </summary>
internal static class ColorMap
{
    public static System.Drawing.Color ValueToColor(double value,
        double min, double max)
    {
        double R, B, G;

        if (value < min) 
            value = min;
        
        if (value > max) 
            value = max;
        
        var diff = (max - min);

        // Ranges narrower than 0.01 give black, which also avoids dividing by a near-zero span.
        if (diff < 0.01 )
            return System.Drawing.Color.Black;
        
        else if (value < (min + 0.250 * diff))
        {
            R = 0.0;
            G = 4.0 * (value - min) / diff;
            B = 1.0;
        }
        else if (value < (min + 0.5 * diff))
        {
            R = 0.0;
            G = 1.0;
            B = 1.0 + 4.0 * (min + 0.25 * diff - value) / diff;
        }
        else if (value < (min + 0.75 * diff))
        {
            R = 4.0 * (value - min - 0.5 * diff) / diff;
            G = 1.0;
            B = 0.0;
        }
        else
        {
            R = 1.0;
            G = 1.0 + 4.0 * (min + 0.75 * diff - value) / diff;
            B = 0.0;
        }

        return System.Drawing.Color.FromArgb((int)(255.0 * R),
            (int)(255.0 * G), (int)(255.0 * B));
    }

    public static double ColorToValue(System.Drawing.Color color, double min, double max)
    {
        var diff = max - min;

        // Only G and R are read back: green with no red is taken as the first band, and green with
        // red as the last.
        if (color.G > 0)
        {
            if (color.R == 0)
                return (0.250 * color.G / 255.0 * diff + min);

            return ((1.0 - 0.250 * color.G / 255.0) * diff + min);
        }

        if (color.R > 0)
            return ((0.250 * color.R / 255.0 + 0.75) * diff + min);
        else if (color.B > 0)
            return min;

        return min;
    }
}
