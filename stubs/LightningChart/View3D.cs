// Stand-in for the chart library (Arction.Wpf.Charting.Views.View3D): the 3D view holds its axes, camera, walls, series and options.
using System.Collections.Generic;
using System.Windows.Media;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series;
using Arction.Wpf.Charting.Series3D;

namespace Arction.Wpf.Charting.Views.View3D
{
    public class Camera3D
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double ViewDistance { get; set; }
        public double MinimumViewDistance { get; set; }
        public double FieldOfViewAngle { get; set; }
        public PointFloatXYZ Target { get; set; } = new PointFloatXYZ();

        public void SetEulerAngles(double x, double y, double z) { RotationX = x; RotationY = y; RotationZ = z; }
    }

    public class WallBase
    {
        public bool Visible { get; set; } = true;
    }

    public class WallXZ : WallBase
    {
        public Color GridStripColorX { get; set; }
        public Color GridStripColorZ { get; set; }
        public WallGridStripXZ GridStrips { get; set; }
    }

    public class LegendBox3D : LegendBoxBase
    {
        public bool ShowCheckboxes { get; set; }
    }

    public class ZoomPanOptions3D
    {
        public bool MouseWheelZoomEnabled { get; set; }
        public double PanSensitivity { get; set; }
        public float WheelAreaThickness { get; set; }
        public MouseButtonAction3D MiddleMouseButtonAction { get; set; }
    }

    // Polygon3D sits in this namespace: ScanChartController names it with only this one of the series and view namespaces imported.
    public class Polygon3D : SeriesBase
    {
        public Polygon3DPoint[] Points { get; set; } = new Polygon3DPoint[0];
        public double YMin { get; set; }
        public double YMax { get; set; }
        public Material3D Material { get; set; } = new Material3D();

        public Polygon3D(View3D owner) { }

        /// <summary>
        /// This stub always returns false; the library tests whether the screen position is over
        /// the polygon.
        /// </summary>
        public bool IsMouseOver(int x, int y) { return false; }
    }

    public class View3D
    {
        public View3D()
        {
            XAxisPrimary3D = new AxisX3D(this);
            YAxisPrimary3D = new AxisY3D(this);
            ZAxisPrimary3D = new AxisZ3D(this);
        }

        public AxisX3D XAxisPrimary3D { get; }
        public AxisY3D YAxisPrimary3D { get; }
        public AxisZ3D ZAxisPrimary3D { get; }
        public Camera3D Camera { get; set; } = new Camera3D();
        public PointFloatXYZ Dimensions { get; set; } = new PointFloatXYZ();
        public LegendBox3D LegendBox { get; set; } = new LegendBox3D();
        public ZoomPanOptions3D ZoomPanOptions { get; set; } = new ZoomPanOptions3D();
        public WallXZ WallOnBottom { get; } = new WallXZ();
        public WallBase WallOnLeft { get; } = new WallBase();
        public WallBase WallOnRight { get; } = new WallBase();
        public WallBase WallOnBack { get; } = new WallBase();
        public WallBase WallOnFront { get; } = new WallBase();
        public List<PointLineSeries3D> PointLineSeries3D { get; } = new List<PointLineSeries3D>();
        public List<SurfaceGridSeries3D> SurfaceGridSeries3D { get; } = new List<SurfaceGridSeries3D>();
        public List<Polygon3D> Polygons { get; } = new List<Polygon3D>();
        public List<Rectangle3D> Rectangles { get; } = new List<Rectangle3D>();
        public List<Annotation3D> Annotations { get; } = new List<Annotation3D>();

        /// <summary>
        /// This stub never raises CameraViewChanged; the library raises it when the camera view
        /// changes, such as when the user rotates or zooms with the mouse.
        /// </summary>
        public event CameraViewChangedHandler CameraViewChanged;

        public WallBase[] GetWalls() { return new[] { WallOnBottom, WallOnLeft, WallOnRight, WallOnBack, WallOnFront }; }

        /// <summary>
        /// Both ZoomToFit overloads do nothing here; the library sets the 3D axis ranges to fit the
        /// series data.
        /// </summary>
        public void ZoomToFit() { }

        public void ZoomToFit(ZoomArea3D area) { }

        // Screen positions are not known without rendering: every value lies off the screen.
        public PointInt ConvertSeriesValueToScreenCoord(SeriesBase series, double x, double y, double z)
        {
            return new PointInt { X = int.MinValue, Y = int.MinValue };
        }
    }
}
