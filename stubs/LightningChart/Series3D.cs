// Stand-in for the chart library (Arction.Wpf.Charting.Series3D): 3D series hold their data and look; they draw nothing.
using Arction.Wpf.Charting.Series;
using Arction.Wpf.Charting.Views.View3D;

namespace Arction.Wpf.Charting.Series3D
{
    public class PointLineSeries3D : SeriesBase
    {
        public SeriesPoint3D[] Points { get; set; } = new SeriesPoint3D[0];
        public SeriesPointCompactColored3D[] PointsCompactColored { get; set; } = new SeriesPointCompactColored3D[0];
        public PointsType3D PointsType { get; set; }
        public bool PointsVisible { get; set; }
        public bool LineVisible { get; set; }
        public bool IndividualPointColors { get; set; }
        public LineStyle LineStyle { get; set; } = new LineStyle();
        public PointStyle3D PointStyle { get; set; } = new PointStyle3D();

        public PointLineSeries3D() { }
        public PointLineSeries3D(View3D owner, Axis3DBinding axisX, Axis3DBinding axisY, Axis3DBinding axisZ) { }

        /// <summary>
        /// This does nothing here; in the library it makes the chart take up the changed point data
        /// and redraw.
        /// </summary>
        public void InvalidateData() { }
    }

    public class SurfaceSeries3DBase : SeriesBase
    {
        public ValueRangePalette ContourPalette { get; set; } = new ValueRangePalette();
        public ContourLineType3D ContourLineType { get; set; }
        public float ContourLineWidth { get; set; }
        public SurfaceWireframeType3D WireframeType { get; set; }
        public SurfaceFillStyle Fill { get; set; }
        public LightedSurfaceSide LightedSurface { get; set; }
    }

    public class SurfaceGridSeries3D : SurfaceSeries3DBase
    {
        public SurfacePoint[,] Data { get; set; } = new SurfacePoint[0, 0];

        public SurfaceGridSeries3D(View3D owner, Axis3DBinding axisX, Axis3DBinding axisY, Axis3DBinding axisZ) { }

        public void SetSize(int sizeX, int sizeZ) { Data = new SurfacePoint[sizeX, sizeZ]; }

        public void SetRangesXZ(double xMin, double xMax, double zMin, double zMax)
        {
            int sizeX = Data.GetLength(0);
            int sizeZ = Data.GetLength(1);
            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    Data[i, j].X = sizeX > 1 ? xMin + (xMax - xMin) * i / (sizeX - 1) : xMin;
                    Data[i, j].Z = sizeZ > 1 ? zMin + (zMax - zMin) * j / (sizeZ - 1) : zMin;
                }
            }
        }

        // Screen positions are not known without rendering: no point is found.
        public bool SolveNearestDataPointByCoord(int x, int y, out SurfacePoint nearest, out int indexX, out int indexZ)
        {
            nearest = default(SurfacePoint);
            indexX = -1;
            indexZ = -1;
            return false;
        }
    }

    public class Rectangle3DFill
    {
        public bool UseImage { get; set; }
        public Material3D Material { get; set; } = new Material3D();
    }

    public class Rectangle3D : SeriesBase
    {
        public PointDoubleXYZ Center { get; set; } = new PointDoubleXYZ();
        public PointDoubleXYZ Rotation { get; set; } = new PointDoubleXYZ();
        public SizeDoubleXY Size { get; set; } = new SizeDoubleXY();
        public Rectangle3DFill Fill { get; set; } = new Rectangle3DFill();

        public Rectangle3D(View3D owner, Axis3DBinding axisX, Axis3DBinding axisY, Axis3DBinding axisZ) { }
    }
}
