/*
 * Draws measured Z-calibration points as 3D surfaces in a LightningChart view, with a translucent
 * plane the user moves by hovering over the surface. CreateChart must run first: it builds the
 * chart, the two surface series and the plane, and attaches the chart to GridZCalibration. SetData
 * then resamples a set of measured columns onto a dense grid and loads it into either the current
 * or the previous series, recoloring it around the groove height and refitting the axes and
 * camera. The shared p3dmMinMax bounds are reused by SetVisibleChart and resize handling, and
 * mouse moves report the hovered depth through LineChangedEvent.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting.Series3D;
using NLog;
using Arction.Wpf.Charting.Views.View3D;
using OblaRa.XYScanner.View.Converters;
using System.Diagnostics;
using MaterialDesignThemes.Wpf;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// ZCalibrationView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ZCalibrationView : JalteVia.View.IView
    {
        private bool mResizable = false;
        private JalteVia.View.VisibilityChangedHandler mVisibilityChanged;

        /// <summary>
        /// Raised with the depth-axis coordinate of the surface point nearest the mouse, in the
        /// units produced by mMicrometerUnitConverter.
        /// </summary>
        public delegate void LineChanged(double x);
        private LineChanged mLineChanged;

        public delegate void OnCloseDialogHost();

        private OnCloseDialogHost mOnCloseDialog;
        public string Header => JalteVia.XYScanner.Language.Strings.Z0Calibration;

        public bool Resizable
        {
            get => mResizable; set => mResizable = value;
        }

        public event JalteVia.View.VisibilityChangedHandler VisibilityChanged
        {
            add => mVisibilityChanged += value;
            remove => mVisibilityChanged -= value;
        }

        public event LineChanged LineChangedEvent
        {
            add => mLineChanged += value;
            remove => mLineChanged -= value;
        }

        public event OnCloseDialogHost CloseDialogHost
        {
            add => mOnCloseDialog += value;
            remove => mOnCloseDialog -= value;
        }

        /// <summary>
        /// Created in CreateChart; every other member dereferences it, so CreateChart has to be
        /// called before any of them.
        /// </summary>
        public LightningChartUltimate Chart { get; private set; }
        public string Unit;

        /// <summary>
        /// Added to the view after seriesPrevious, so SetVisibleChart addresses it as index 1.
        /// </summary>
        private SurfaceGridSeries3D seriesCurrent;
        private SurfaceGridSeries3D seriesPrevious;

        /// <summary>
        /// Bounds of the last data set given to SetData, in converted units with Y as height.
        /// ZoomToFit, SetVisibleChart and resizing all read it.
        /// </summary>
        private Point3DMinMax p3dmMinMax;

        /// <summary>
        /// Plane that marks the selected depth; Chart_MouseMove moves it along the chart's Z axis.
        /// </summary>
        private Rectangle3D rect;

        /// <summary>
        /// Number of points taken from each column, read from the first column.
        /// </summary>
        private int sizeX;
        /// <summary>
        /// Number of columns in the last data set.
        /// </summary>
        private int sizeY;
        private static Logger logger => AppServices.Logger;
        private MicrometerToUnitConverter mMicrometerUnitConverter = new MicrometerToUnitConverter();


        public ZCalibrationView()
        {
            InitializeComponent();
        }




        /// <summary>
        /// Chart Y is height and chart Z shows the Y position, matching the Y/Z swap in SetData.
        /// Updates are batched between BeginUpdate and EndUpdate so the chart is drawn once with
        /// its final settings.
        /// </summary>
        public void CreateChart()
        {
            Chart = new LightningChartUltimate();

            Chart.ChartMessage += Chart_ChartMessage;

            Chart.BeginUpdate();
            Chart.Title = new Arction.Wpf.Charting.Titles.ChartTitle
            {
                Text = string.Empty,
                MouseInteraction = false,
                MoveByMouse = false
            };
            Chart.ColorTheme = ColorTheme.Light;
            Chart.ChartBackground = new Fill { Color = Colors.White, GradientFill = GradientFill.Solid };
            Chart.Background = Brushes.White;
            Chart.ViewXY.GraphBackground.Color = Colors.White;
            Chart.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            Chart.ActiveView = ActiveView.View3D;
            var view3d = Chart.View3D;
            view3d.LegendBox.Visible = false;

            var xAx = view3d.XAxisPrimary3D;
            xAx.ValueType = AxisValueType.Number;
            xAx.Title = new AxisTitle3D { Text = JalteVia.XYScanner.Language.Strings.XPosition, MouseInteraction = false, Color = Colors.Black };
            xAx.AxisThickness = 0.01;
            xAx.AutoDivSpacing = true;
            xAx.MouseDragSnapToDiv = false;
            xAx.MouseScaling = false;

            var yAx = view3d.YAxisPrimary3D;
            yAx.ValueType = AxisValueType.Number;
            yAx.Title = new AxisTitle3D { Text = JalteVia.XYScanner.Language.Strings.ZPosition, MouseInteraction = false, Color = Colors.Black };
            yAx.Units.Text = JalteVia.XYScanner.Language.Strings.ZPosition;
            yAx.AxisThickness = 0.01;
            yAx.AutoDivSpacing = true;
            yAx.MouseDragSnapToDiv = false;
            yAx.MouseScaling = false;

            var zAx = view3d.ZAxisPrimary3D;
            zAx.ValueType = AxisValueType.Number;
            zAx.Title = new AxisTitle3D { Text = JalteVia.XYScanner.Language.Strings.YPosition, MouseInteraction = false, Color = Colors.Black };
            zAx.Reversed = false;
            zAx.AutoDivSpacing = true;
            zAx.AxisThickness = 0.01;
            zAx.MouseDragSnapToDiv = false;
            zAx.MouseScaling = false;
            zAx.Location = AxisZLocation3D.CenterOfYAxis;

            foreach (WallBase w in view3d.GetWalls())
            {
                w.Visible = false;
            }


            view3d.ZoomPanOptions.PanSensitivity = 20;
            view3d.ZoomPanOptions.WheelAreaThickness = 0.1f;

            view3d.LegendBox.ShowCheckboxes = false;
            view3d.LegendBox.HighlightSeriesTitleColor = Colors.Brown;

            view3d.Camera.MinimumViewDistance = 0;
            view3d.Camera.FieldOfViewAngle = 45;
            view3d.CameraViewChanged += View3d_CameraViewChanged;



            Chart.AfterRendering += Chart_AfterRendering;
            Chart.SizeChanged += Chart_SizeChanged;
            Chart.MouseMove += Chart_MouseMove;


            seriesCurrent = new SurfaceGridSeries3D(view3d,
                Axis3DBinding.Primary, // X axis
                Axis3DBinding.Primary, // Y axis
                Axis3DBinding.Primary)
            {
                Title =
                {
                    Text = JalteVia.XYScanner.Language.Strings.Width3D
                },

                Fill = SurfaceFillStyle.PalettedByY,
                ContourLineType = ContourLineType3D.ColorMap,
                ContourLineWidth = 2,
                WireframeType = SurfaceWireframeType3D.None,
                LightedSurface = LightedSurfaceSide.Front,
                ShowInLegendBox = true,
                MouseInteraction = true,
                MouseHighlight = MouseOverHighlight.None,
            };



            seriesPrevious = new SurfaceGridSeries3D(view3d,
                Axis3DBinding.Primary, // X axis
                Axis3DBinding.Primary, // Y axis
                Axis3DBinding.Primary)
            {
                Title =
                {
                    Text = JalteVia.XYScanner.Language.Strings.PreviousWidth3D
                },
                Fill = SurfaceFillStyle.PalettedByY,
                ContourLineType = ContourLineType3D.None,
                WireframeType = SurfaceWireframeType3D.None,
                LightedSurface = LightedSurfaceSide.Front,
                ShowInLegendBox = false,
                MouseInteraction = true,
                MouseHighlight= MouseOverHighlight.None,
            };

            // The plane is first centered on the default axis ranges; ChangeRectanglePosAndSize
            // re-centers it once data is loaded.
            var centerX = (view3d.XAxisPrimary3D.Minimum + view3d.XAxisPrimary3D.Maximum) / 2;
            var centerY = (view3d.YAxisPrimary3D.Minimum + view3d.YAxisPrimary3D.Maximum) / 2;
            var centerZ = (view3d.ZAxisPrimary3D.Minimum + view3d.ZAxisPrimary3D.Maximum) / 2;

            rect = new Rectangle3D(view3d,
                Axis3DBinding.Primary, // X axis
                Axis3DBinding.Primary, // Y axis
                Axis3DBinding.Primary)
            {
                Size =
                {
                    Width = view3d.Dimensions.X,
                    Height = view3d.Dimensions.Z
                },
                Fill =
                {
                    UseImage = false,
                    Material =
                    {
                        DiffuseColor = Color.FromArgb(225, 70, 70, 70)
                    }
                },
                MouseInteraction = false,
                Rotation =
                {
                    X = -90,
                    Y = 0,
                    Z = 0,
                },
                Center =
                {
                    X = centerX,
                    Y = centerY,
                    Z = centerZ
                }

            };

            //add to 3DView
            view3d.Rectangles.Add(rect);
            // The insertion order decides the series indices that SetVisibleChart uses: previous
            // is 0 and current is 1.
            view3d.SurfaceGridSeries3D.Add(seriesPrevious);

            view3d.SurfaceGridSeries3D.Add(seriesCurrent);

            Chart.EndUpdate();

            GridZCalibration.Children.Add(Chart);

        }


        /// <summary>
        /// Measured point. GetDistanceTo ignores Y, so (0, y, 0) is at distance 5 from x = 3, z = 4
        /// for any y.
        /// </summary>
        public struct Coordinate
        {
            public double X;
            public double Y;
            public double Z;

            public Coordinate(double x, double y, double z)
            {
                this.X = x;
                this.Y = y;
                this.Z = z;
            }
            public double GetDistanceTo(double x, double z)
            {
                return System.Math.Sqrt((x - X) * (x - X) + (z - Z) * (z - Z));
            }

        }

        /// <summary>
        /// Bounds accumulated by CheckMinMax. Reset seeds them with int.MaxValue and int.MinValue
        /// so the first point overwrites every field; a max still equal to int.MinValue means no
        /// point was seen, which IsValid tests for.
        /// </summary>
        public struct Point3DMinMax
        {
            public double XMin;
            public double XMax;
            public double YMin;
            public double YMax;
            public double ZMin;
            public double ZMax;

            public void Reset()
            {
                XMin = int.MaxValue;
                XMax = int.MinValue;
                YMin = int.MaxValue;
                YMax = int.MinValue;
                ZMin = int.MaxValue;
                ZMax = int.MinValue;
            }
        }

        /// <summary>
        /// Each inner list is one column of points. Columns longer than the first are cut to its
        /// length. An empty outer list throws at columns[0]. The first bounds pass only counts
        /// points; the bounds are recomputed after unit conversion.
        /// </summary>
        public void SetData(List<List<Coordinate>> columns, bool previous, double grooveHeight)
        {
            Chart.BeginUpdate();
            sizeY = columns.Count;
            sizeX = columns[0].Count;

            p3dmMinMax.Reset();
            var count = 0;
            foreach (var column in columns)
            {
                for (int i = 0; i < sizeX && i < column.Count; i++)
                {
                    CheckMinMax(ref p3dmMinMax, column[i].X, column[i].Y, column[i].Z);
                    count++;
                }
            }

            var data1 = new Coordinate[count];
            int index = 0;
            foreach (var column in columns)
            {
                for (int i = 0; i < sizeX && i < column.Count; i++)
                {
                    // Y, Z를 바꿔줌.
                    data1[index++] = new Coordinate { X = (float)mMicrometerUnitConverter.ScaleToFine(column[i].X), Y = (float)mMicrometerUnitConverter.ScaleToFine(column[i].Z), Z = (float)mMicrometerUnitConverter.ScaleToFine(column[i].Y) };
                }
            }

            p3dmMinMax.Reset();

            foreach (var d in data1)
            {
                CheckMinMax(ref p3dmMinMax, d.X, d.Y, d.Z);
            }

            // The grid is ten times denser than the measurement. For example, 5 columns of 8
            // points give a 50 by 80 grid, and an X span of 0 to 98 gives a gridSizeX of 98 / 49 =
            // 2.
            var numX = sizeY * 10; //x
            var numY = sizeX * 10; //z
            var gridSizeX = (p3dmMinMax.XMax - p3dmMinMax.XMin) / (numX - 1f);
            var gridSizeY = (p3dmMinMax.ZMax - p3dmMinMax.ZMin) / (numY - 1f);
            var data = new SurfacePoint[numX, numY];

            // Fallback height. It starts at 30 and then holds the last height accepted into the 20
            // to 40 window.
            var def = 30.0;


            for (int i = 0; i < numX; i++)
            {
                for (int j = 0; j < numY; j++)
                {
                    data[i, j].X = p3dmMinMax.XMin + i * gridSizeX;
                    data[i, j].Z = p3dmMinMax.ZMin + j * gridSizeY;

                    double dist = 1e16;
                    // set the height of the point (i,j) to the height 
                    // of the closest measured point in the X-Z plane

                    double h = def;
                    // Brute-force nearest neighbor over every measured point, so the cost grows
                    // with grid size times point count. On equal distances the first point found
                    // wins.
                    for (int m = 0; m < count; m++)
                    {
                        var d = data1[m].GetDistanceTo(data[i, j].X, data[i, j].Z);
                        if (d < dist)
                        {
                            dist = d;
                            h = data1[m].Y;
                        }
                    }

                    data[i, j].Y = h;
                    // Heights outside 20 to 40 are replaced by the last accepted one. For example,
                    // the sequence 25, 50, 32 becomes 25, 25, 32. The bounds and palette still use
                    // the unfiltered measured range.
                    if ((data[i, j].Y < 20) || (data[i, j].Y > 40))
                        data[i, j].Y = def;
                    else
                        def = data[i, j].Y;
                }
            }

            // Both branches load identical settings; only the target series differs.
            if (!previous)
            {
                seriesCurrent.SetRangesXZ(p3dmMinMax.XMin, p3dmMinMax.XMax, p3dmMinMax.ZMin, p3dmMinMax.ZMax);
                seriesCurrent.SetSize(numX, numY);
                seriesCurrent.Data = data;
                seriesCurrent.ContourPalette = SetPalette(seriesCurrent, p3dmMinMax.YMin, p3dmMinMax.YMax, (int)grooveHeight);
            }
            else
            {
                seriesPrevious.SetRangesXZ(p3dmMinMax.XMin, p3dmMinMax.XMax, p3dmMinMax.ZMin, p3dmMinMax.ZMax); //set XZ
                seriesPrevious.SetSize(numX, numY);
                seriesPrevious.Data = data;
                seriesPrevious.ContourPalette = SetPalette(seriesPrevious, p3dmMinMax.YMin, p3dmMinMax.YMax, (int)grooveHeight);
            }

            ZoomToFit(p3dmMinMax);
            Chart.EndUpdate();
        }
        /// <summary>
        /// Sets axis ranges from the bounds and resets the camera to a fixed angle and a distance
        /// of 0.9 times the larger of the X and Z view dimensions. Each axis is only changed when
        /// its maximum passes IsValid, so an empty data set leaves the axes as they were.
        /// </summary>
        public void ZoomToFit(Point3DMinMax minMax)
        {
            var view3d = Chart.View3D;

            var x = view3d.XAxisPrimary3D;
            double min = 0.0;
            // X always starts at 0 and gets 10% headroom. Y is padded 10% on both sides, and Z by a
            // tenth of its span on both sides.
            double max = 1.1 * minMax.XMax;

            if (IsValid(minMax.XMax))
            {
                view3d.XAxisPrimary3D.SetRange(min, max);
            }

            // Z gets a tenth of its span on each side: ZMin 10 and ZMax 50 give 6 to 54.
            if (IsValid(minMax.ZMax))
                view3d.ZAxisPrimary3D.SetRange(minMax.ZMin - 0.1 * (minMax.ZMax - minMax.ZMin), minMax.ZMax + 0.1 * (minMax.ZMax - minMax.ZMin));
            // Y is scaled rather than offset: YMin 25 and YMax 35 give 22.5 to 38.5.
            if (IsValid(minMax.YMax))
                view3d.YAxisPrimary3D.SetRange(0.9 * minMax.YMin, 1.1 * minMax.YMax);

            view3d.Camera.SetEulerAngles(90, 90, 90);

            view3d.Camera.Target.SetValues(0, 0, 0);
            view3d.Camera.ViewDistance = 0.9 * Math.Max(view3d.Dimensions.X, view3d.Dimensions.Z);

            ChangeRectanglePosAndSize(minMax);
        }


        /// <summary>
        /// Update max and min values.
        /// </summary>
        /// <param name="x">New X value</param>
        /// <param name="y">New Y value</param>
        /// <param name="z">New Z value</param>
        public void CheckMinMax(ref Point3DMinMax minMax, double x, double y, double z)
        {
            // The checks are independent rather than else-if, so the first point after Reset sets
            // both the min and the max.
            if (x < minMax.XMin)
                minMax.XMin = x;
            if (z < minMax.ZMin)
                minMax.ZMin = z;
            if (y < minMax.YMin)
                minMax.YMin = y;

            if (x > minMax.XMax)
                minMax.XMax = x;
            if (y > minMax.YMax)
                minMax.YMax = y;
            if (z > minMax.ZMax)
                minMax.ZMax = z;
        }

        /// <summary>
        /// Shows only the series at index and lists it in the legend, using 0 for previous and 1
        /// for current. With enable false, every series is hidden. The refit uses the bounds of the
        /// last SetData call, whichever series that loaded.
        /// </summary>
        public void SetVisibleChart(int index, bool enable)
        {
            Chart.BeginUpdate();

            for (int i = 0; i < Chart.View3D.SurfaceGridSeries3D.Count; i++)
            {
                var isCheck = (enable && i == index) ? true : false;
                Chart.View3D.SurfaceGridSeries3D[i].Visible = isCheck;
                Chart.View3D.SurfaceGridSeries3D[i].ShowInLegendBox = isCheck;
            }

            ZoomToFit(p3dmMinMax);
            Chart.EndUpdate();
        }

        /// <summary>
        /// Rejects zero and the int.MinValue sentinel left by Reset. Because double.Epsilon is the
        /// smallest positive double, both tests amount to exact inequality.
        /// </summary>
        private static bool IsValid(double value)
        {
            return Math.Abs(value) > double.Epsilon && Math.Abs(value - int.MinValue) > double.Epsilon;
        }

        #region event
        /// <summary>
        /// Every chart message goes to the trace output; only those with a severity above Default
        /// are also logged as errors.
        /// </summary>
        private void Chart_ChartMessage(ChartMessageInfo e)
        {

            var message = "MessageId: " + e.MessageSeverity + Environment.NewLine + e.Description + Environment.NewLine + e.Details;

            Trace.WriteLine(message);

            if (e.MessageSeverity > ChartMessageSeverity.Default)
                logger.Error(message);
        }

        private void Chart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {

        }

        /// <summary>
        /// Keeps the X dimension in proportion to the control's aspect ratio. For example, 800 by
        /// 400 pixels with Dimensions.Z at 100 gives X = 200. The plane is then resized to the new
        /// width.
        /// </summary>
        private void Chart_SizeChanged(object sender, System.EventArgs e)
        {
            Chart.BeginUpdate();
            Chart.View3D.Dimensions.X = ((float)Chart.ActualWidth / (float)Chart.ActualHeight * Chart.View3D.Dimensions.Z);
            ChangeRectanglePosAndSize(p3dmMinMax);
            Chart.EndUpdate();
        }

        void Chart_MouseMove(object sender, MouseEventArgs e)
        {

            // Hit-testing follows the previous series whenever it is visible, and otherwise falls
            // back to the current series.
            var surface = seriesPrevious.Visible ? seriesPrevious : seriesCurrent;
            if (surface == null)
                return;

            var mPos = Mouse.GetPosition(Chart);

            // The search is by screen pixel. On a hit, only the plane's Z moves, and the same Z is
            // passed to LineChangedEvent subscribers.
            if (surface.SolveNearestDataPointByCoord((int)mPos.X, (int)mPos.Y, out SurfacePoint p, out int idxX, out int idxZ))
            {
                Chart.BeginUpdate();
                rect.Center.Z = p.Z;
                Chart.EndUpdate();
                mLineChanged?.Invoke(p.Z);
            }

        }
        private void View3d_CameraViewChanged(Camera3D camera, View3D view3d, LightningChartUltimate sender)
        {

            double X = camera.RotationX;
            double Y = camera.RotationY;
            double Z = camera.RotationZ;
            double Dist = camera.ViewDistance;
        }
        #endregion

        #region utils
        /// <summary>
        /// Builds a smooth palette centered on the integer groove height g: red at g-0.6, yellow at
        /// g-0.3, lime at g+0.3, yellow at g+0.6 and red at the larger of MaxMax and g+1. For g =
        /// 30 and a maximum of 30.5, this gives 29.4, 29.7, 30.3, 30.6 and 31, so only values
        /// within 0.3 of 30 are green.
        /// </summary>
        private ValueRangePalette SetPalette(SurfaceGridSeries3D series, double MinMin, double MaxMax, int myZeroRelativeToOutside)
        {
            //Create digital bright color palette.
            ValueRangePalette palette = new ValueRangePalette(series);
            palette.ShowMinValueLegendLabel = false;
            palette.Type = PaletteType.Smooth;

            palette.Steps.Clear();
            // The palette minimum drops to MinMin only when the data goes more than 1 below g;
            // otherwise it starts at the first red step.
            palette.MinValue = MinMin < myZeroRelativeToOutside - 1 ? MinMin : myZeroRelativeToOutside - 0.6;
            palette.Steps.Add(new PaletteStep(palette, Colors.Red, myZeroRelativeToOutside - 0.6));
            palette.Steps.Add(new PaletteStep(palette, Colors.Yellow, myZeroRelativeToOutside - 0.3));
            palette.Steps.Add(new PaletteStep(palette, Colors.Lime, myZeroRelativeToOutside + 0.3));
            palette.Steps.Add(new PaletteStep(palette, Colors.Yellow, myZeroRelativeToOutside + 0.6));
            palette.Steps.Add(new PaletteStep(palette, Colors.Red, (MaxMax < myZeroRelativeToOutside + 1 ? myZeroRelativeToOutside + 1 : MaxMax)));

            foreach (var val in palette.Steps)
                val.ShowLegendLabel = false;

            return palette;
        }

        #endregion
        /// <summary>
        /// Centers the plane on the midpoint of the bounds and sizes it to the view's full X width
        /// and a fifth of its Y height.
        /// </summary>
        private void ChangeRectanglePosAndSize(Point3DMinMax minMax)
        {
            var minRectPos = rect.Center;
            var minX = (minMax.XMin + minMax.XMax) / 2;
            var minY = (minMax.YMin + minMax.YMax) / 2;
            var minZ = (minMax.ZMin + minMax.ZMax) / 2;

            minRectPos.SetValues(minX, minY, minZ);
            rect.Size.Width = Chart.View3D.Dimensions.X;
            rect.Size.Height = Chart.View3D.Dimensions.Y / 5;
        }

        /// <summary>
        /// Forwards the closing of the material dialog host to CloseDialogHost subscribers without
        /// passing on the event arguments.
        /// </summary>
        private void DialogHost_DialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            mOnCloseDialog?.Invoke();
        }
    }
}
