// Stand-in for the chart library (Arction.Wpf.Charting.SeriesXY): 2D series hold their data and look; they draw nothing.
using Arction.Wpf.Charting.Series;
using Arction.Wpf.Charting.Views.ViewXY;
using System.Windows.Media;

namespace Arction.Wpf.Charting.SeriesXY
{
    public class SeriesBaseXY : SeriesBase
    {
        public bool IncludeInAutoFit { get; set; } = true;
        public bool Behind { get; set; }
        public int AssignXAxisIndex { get; set; }
        public int AssignYAxisIndex { get; set; }
    }

    public class PointLineSeries : SeriesBaseXY
    {
        public SeriesPoint[] Points { get; set; } = new SeriesPoint[0];
        public bool LineVisible { get; set; }
        public bool PointsVisible { get; set; }
        public LineStyle LineStyle { get; set; } = new LineStyle();
        public PointShapeStyle PointStyle { get; set; } = new PointShapeStyle();
        public PointColoringTarget IndividualPointColoring { get; set; }
        public bool UsePalette { get; set; }
        public ValueRangePalette ValueRangePalette { get; set; } = new ValueRangePalette();
        public int PointCount => Points.Length;

        public PointLineSeries() { }
        public PointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) { }

        public void Clear() { Points = new SeriesPoint[0]; }

        /// <summary>
        /// invalidateChart is ignored here; in the library, true also makes the chart redraw.
        /// </summary>
        public void AddPoints(SeriesPoint[] points, bool invalidateChart)
        {
            SeriesPoint[] all = new SeriesPoint[Points.Length + points.Length];
            Points.CopyTo(all, 0);
            points.CopyTo(all, Points.Length);
            Points = all;
        }
    }

    public class FreeformPointLineSeries : PointLineSeries
    {
        public FreeformPointLineSeries() { }
        public FreeformPointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) { }
    }

    public class BarSeries : SeriesBaseXY
    {
        public BarSeriesValue[] Values { get; set; } = new BarSeriesValue[0];
        public int BarThickness { get; set; }
        public Fill Fill { get; set; } = new Fill();
        public Color BorderColor { get; set; }
        public LabelStyle LabelStyle { get; set; } = new LabelStyle();
        public TextShadow Shadow { get; set; } = new TextShadow();

        public BarSeries(ViewXY owner, AxisX axisX, AxisY axisY) { }

        /// <summary>
        /// This stub always returns false; the library tests whether the screen position is over
        /// one of the bars.
        /// </summary>
        public bool IsMouseOver(int x, int y, bool useDIP) { return false; }
    }

    public class PolygonSeries : SeriesBaseXY
    {
        public PointDouble2D[] Points { get; set; } = new PointDouble2D[0];
        public Fill Fill { get; set; } = new Fill();
        public LineStyle Border { get; set; } = new LineStyle();

        public PolygonSeries() { }
        public PolygonSeries(ViewXY owner, AxisX axisX, AxisY axisY) { }
    }

    public class Band : SeriesBaseXY
    {
        public AxisBinding Binding { get; set; }
        public double ValueBegin { get; set; }
        public double ValueEnd { get; set; }
        public bool MoveByMouse { get; set; }
        public bool MouseResize { get; set; }
        public Color BorderColor { get; set; }
        public float BorderWidth { get; set; }
        public Fill Fill { get; set; } = new Fill();

        public Band(ViewXY owner, AxisX axisX, AxisY axisY) { }
    }

    public class LineCollection : SeriesBaseXY
    {
        public SegmentLine[] Lines { get; set; } = new SegmentLine[0];
        public LineStyle LineStyle { get; set; } = new LineStyle();
    }
}
