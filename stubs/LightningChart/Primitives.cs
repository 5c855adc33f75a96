// Stand-in for the chart library (Arction.Wpf.Charting): points, sizes, fills, styles and palettes; plain holders of what is set on them.
using System.Collections.Generic;
using System.Windows.Media;

namespace Arction.Wpf.Charting
{
    public struct SeriesPoint
    {
        public double X;
        public double Y;
        public Color PointColor;
        public object Tag;
        public SeriesPoint(double x, double y) : this() { X = x; Y = y; }
        public SeriesPoint(double x, double y, Color pointColor) : this(x, y) { PointColor = pointColor; }
    }

    public struct SeriesPointCompactColored3D
    {
        public float X;
        public float Y;
        public float Z;
        public int Color;
        public SeriesPointCompactColored3D(float x, float y, float z, int color) { X = x; Y = y; Z = z; Color = color; }
    }

    public struct SeriesPoint3D
    {
        public double X;
        public double Y;
        public double Z;
        public Color Color;
        public SeriesPoint3D(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
    }

    public struct Polygon3DPoint
    {
        public double X;
        public double Z;
        public Polygon3DPoint(double x, double z) { X = x; Z = z; }
    }

    public struct PointDouble2D
    {
        public double X;
        public double Y;
        public PointDouble2D(double x, double y) { X = x; Y = y; }
    }

    public struct BarSeriesValue
    {
        public double Location;
        public double Value;
        /// <summary>
        /// The text argument is dropped in this stub; the library's BarSeriesValue keeps it in its
        /// Text field.
        /// </summary>
        public BarSeriesValue(double location, double value, string text) { Location = location; Value = value; }
    }

    public struct SurfacePoint
    {
        public double X;
        public double Y;
        public double Z;
    }

    public struct PointInt
    {
        public int X;
        public int Y;
    }

    public struct SegmentLine
    {
        public double AX;
        public double AY;
        public double BX;
        public double BY;
        public SegmentLine(double ax, double ay, double bx, double by) { AX = ax; AY = ay; BX = bx; BY = by; }
    }

    public class PointFloatXY
    {
        public float X { get; set; }
        public float Y { get; set; }
        public PointFloatXY() { }
        public PointFloatXY(float x, float y) { X = x; Y = y; }
    }

    public class PointIntXY
    {
        public int X { get; set; }
        public int Y { get; set; }
        public PointIntXY() { }
        public PointIntXY(int x, int y) { X = x; Y = y; }
        public PointIntXY(LightningChartUltimate chart, int x, int y) : this(x, y) { }
    }

    public class PointDoubleXY
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class SizeFloatXYZ
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public float Depth { get; set; }
        public SizeFloatXYZ() { }
        public SizeFloatXYZ(float width, float height, float depth) { Width = width; Height = height; Depth = depth; }
    }

    public class SizeDoubleXY
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class PointFloatXYZ
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public PointFloatXYZ() { }
        public PointFloatXYZ(float x, float y, float z) { SetValues(x, y, z); }
        public void SetValues(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    public class PointDoubleXYZ
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public void SetValues(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public class AxisValuesBoundaries
    {
        public double XMax { get; set; }
        public double YMax { get; set; }
        /// <summary>
        /// Only the maxima are kept here, and xMin and yMin are dropped; the library's class stores
        /// all four bounds.
        /// </summary>
        public void SetValues(double xMin, double xMax, double yMin, double yMax) { XMax = xMax; YMax = yMax; }
    }

    public class BitmapFill
    {
        public ImageSource Image { get; set; }
        public BitmapFillLayout Layout { get; set; }
    }

    public class Fill
    {
        public Color Color { get; set; }
        public Color GradientColor { get; set; }
        public GradientFill GradientFill { get; set; }
        public double GradientDirection { get; set; }
        public RectFillStyle Style { get; set; }
        public BitmapFill Bitmap { get; set; } = new BitmapFill();
        public BitmapSmoothing BitmapSmoothing { get; set; }
    }

    public class LineStyle
    {
        public Color Color { get; set; }
        public float Width { get; set; }
        public LinePattern Pattern { get; set; }
    }

    public class WpfFont
    {
        public double Size { get; set; }
    }

    public class TextShadow
    {
        public TextShadowStyle Style { get; set; }
        public bool Visible { get; set; }
    }

    public class PointShapeStyle
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Shape Shape { get; set; }
        public Color Color1 { get; set; }
        public Color BorderColor { get; set; }
        public float BorderWidth { get; set; }
        public GradientFillPoint GradientFill { get; set; }
    }

    public class PointStyle3D
    {
        public ShapeType ShapeType { get; set; }
        public PointShape3D Shape3D { get; set; }
        public SizeFloatXYZ Size3D { get; set; } = new SizeFloatXYZ();
        public PointShapeStyle Shape2D { get; set; } = new PointShapeStyle();
    }

    public class GridOptions
    {
        public bool Visible { get; set; } = true;
        public LinePattern Pattern { get; set; }
    }

    public class TickStyle
    {
        public Alignment Alignment { get; set; }
    }

    public class ScaleNibs
    {
        public Color Color { get; set; }
    }

    public class UnitsTitle
    {
        public string Text { get; set; }
    }

    public class LabelStyle
    {
        public bool Visible { get; set; }
        public double Angle { get; set; }
        public BarsTitleHorizontalAlign HorizAlign { get; set; }
        public bool Outside { get; set; }
    }

    public class Material3D
    {
        public Color DiffuseColor { get; set; }
    }

    public class ValueRangePalette
    {
        public PaletteType Type { get; set; }
        public double MinValue { get; set; }
        public bool ShowMinValueLegendLabel { get; set; }
        public List<PaletteStep> Steps { get; } = new List<PaletteStep>();

        public ValueRangePalette() { }
        public ValueRangePalette(object owner) { }

        // The color of the first step whose MaxValue reaches the value, blended with the step before (both palette types are smooth).
        public bool GetColorByValue(double value, ref Color color)
        {
            if (Steps.Count == 0)
            {
                return false;
            }
            double low = MinValue;
            for (int i = 0; i < Steps.Count; i++)
            {
                PaletteStep step = Steps[i];
                if (value <= step.MaxValue)
                {
                    color = i > 0 && step.MaxValue > low
                        ? ChartTools.CalcGradient(Steps[i - 1].Color, step.Color, (value - low) / (step.MaxValue - low) * 100)
                        : step.Color;
                    return true;
                }
                low = step.MaxValue;
            }
            color = Steps[Steps.Count - 1].Color;
            return true;
        }
    }

    public class PaletteStep
    {
        public Color Color { get; set; }
        public double MaxValue { get; set; }
        public bool ShowLegendLabel { get; set; }
        public PaletteStep(ValueRangePalette owner, Color color, double maxValue) { Color = color; MaxValue = maxValue; }
    }

    public static class ChartTools
    {
        // The color percent (0..100) of the way from one color to the other.
        public static Color CalcGradient(Color from, Color to, double percent)
        {
            double f = percent / 100;
            return Color.FromArgb(
                (byte)(from.A + (to.A - from.A) * f), (byte)(from.R + (to.R - from.R) * f),
                (byte)(from.G + (to.G - from.G) * f), (byte)(from.B + (to.B - from.B) * f));
        }
    }

    public class RenderDeviceInfo
    {
        public int TextureMaxWidth { get; set; }
        public int TextureMaxHeight { get; set; }
    }

    public class ChartRenderOptions
    {
        public int AntiAliasLevel { get; set; }
        public RendererDeviceType DeviceType { get; set; }
    }

    public class SeriesTitle
    {
        public string Text { get; set; }
        public bool Visible { get; set; }
        public Color Color { get; set; }
        public WpfFont Font { get; set; } = new WpfFont();
        public TextShadow Shadow { get; set; } = new TextShadow();
        public bool AutoPlacement { get; set; }
        public AlignmentHorizontal HorizontalAlign { get; set; }
        public AlignmentVertical VerticalAlign { get; set; }
        public PointIntXY Offset { get; set; } = new PointIntXY();
        public bool MouseInteraction { get; set; }
        public PointFloatXYZ WorldOffset { get; set; } = new PointFloatXYZ();
    }
}
