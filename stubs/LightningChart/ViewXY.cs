// Stand-in for the chart library (Arction.Wpf.Charting.Views.ViewXY): the 2D view holds its axes, series, legend boxes and options.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.SeriesXY;

namespace Arction.Wpf.Charting.Views.ViewXY
{
    public class AxisLayout
    {
        public bool AutoAdjustMargins { get; set; }
        public YAxisAutoPlacement YAxisAutoPlacement { get; set; }
        public XAxisAutoPlacement XAxisAutoPlacement { get; set; }
    }

    public class AspectRatioOptions
    {
        public ViewAspectRatio AspectRatio { get; set; }
        public double ManualAspectRatioWH { get; set; }
    }

    public class AutoYFit
    {
        public bool Enabled { get; set; }
        public int UpdateInterval { get; set; }
    }

    public class ZoomPanOptions
    {
        public AspectRatioOptions AspectRatioOptions { get; set; } = new AspectRatioOptions();
        public AutoYFit AutoYFit { get; set; } = new AutoYFit();
        public RightToLeftZoomActionXY RightToLeftZoomAction { get; set; }
        public MouseButtonAction LeftMouseButtonAction { get; set; }
        public MouseButtonAction RightMouseButtonAction { get; set; }
        public MouseButtonAction MiddleMouseButtonAction { get; set; }
        public MouseWheelZooming MouseWheelZooming { get; set; }
    }

    public class BarViewOptions
    {
        public BarsGrouping Grouping { get; set; }
        public double BarSpacing { get; set; }
        public BarsOrientation Orientation { get; set; }
        public BarsStacking Stacking { get; set; }
    }

    public class TitlesAutoPlacement
    {
        public bool Enabled { get; set; }
    }

    public class LegendBoxXY : LegendBoxBase
    {
        public LegendBoxScrollBarVisibility ScrollBarVisibility { get; set; }

        /// <summary>
        /// This stub never raises CheckBoxStateChanged; the library raises it when a series
        /// checkbox in the legend box is toggled.
        /// </summary>
        public event CheckBoxStateChangedEventHandler CheckBoxStateChanged;
    }

    public class LineSeriesCursor
    {
        public bool SnapToPoints { get; set; }

        public LineSeriesCursor(ViewXY owner, AxisX axisX) { }
    }

    public class ViewXY
    {
        internal readonly LightningChartUltimate Chart;

        internal ViewXY(LightningChartUltimate chart)
        {
            Chart = chart;
            XAxes = new List<AxisX> { new AxisX(this) };
            YAxes = new List<AxisY> { new AxisY(this) };
        }

        public AxisLayout AxisLayout { get; set; } = new AxisLayout();
        public Thickness Margins { get; set; }
        public ZoomPanOptions ZoomPanOptions { get; set; } = new ZoomPanOptions();
        public BarViewOptions BarViewOptions { get; set; } = new BarViewOptions();
        public TitlesAutoPlacement TitlesAutoPlacement { get; set; } = new TitlesAutoPlacement();
        public Fill GraphBackground { get; set; } = new Fill();
        public bool DropOldSeriesData { get; set; }
        public bool DropOldEventMarkers { get; set; }
        public List<AxisX> XAxes { get; }
        public List<AxisY> YAxes { get; }
        public List<LegendBoxXY> LegendBoxes { get; } = new List<LegendBoxXY> { new LegendBoxXY() };
        public List<AnnotationXY> Annotations { get; } = new List<AnnotationXY>();
        public List<PointLineSeries> PointLineSeries { get; } = new List<PointLineSeries>();
        public List<FreeformPointLineSeries> FreeformPointLineSeries { get; } = new List<FreeformPointLineSeries>();
        public List<BarSeries> BarSeries { get; } = new List<BarSeries>();
        public List<Band> Bands { get; } = new List<Band>();
        public List<PolygonSeries> PolygonSeries { get; } = new List<PolygonSeries>();
        public List<LineCollection> LineCollections { get; } = new List<LineCollection>();
        public List<LineSeriesCursor> LineSeriesCursors { get; } = new List<LineSeriesCursor>();

        public event EventHandler<ZoomedXYEventArgs> Zoomed;
        /// <summary>
        /// This stub never raises Panned; the library raises it after the user pans the view.
        /// </summary>
        public event EventHandler<PannedXYEventArgs> Panned;

        // Fits the first X and Y axes to the points of the line series that take part in fitting.
        public void ZoomToFit()
        {
            // Unlike this stub, the library fits every X and Y axis, not only the first, and takes
            // in the data of other series kinds too.
            List<SeriesPoint> points = PointLineSeries.Concat(FreeformPointLineSeries)
                .Where(s => s.IncludeInAutoFit).SelectMany(s => s.Points).ToList();
            if (points.Count > 0)
            {
                XAxes[0].SetRange(points.Min(p => p.X), points.Max(p => p.X));
                YAxes[0].SetRange(points.Min(p => p.Y), points.Max(p => p.Y));
            }
            Zoomed?.Invoke(this, new ZoomedXYEventArgs());
        }
    }
}
