/*
 * Builds and drives one LightningChart control that shows scanned surface data as a 3D point
 * cloud, or as a flat 2D point view with optional tiled bitmap layers, and draws measurement
 * recipe areas, profile lines and their results on top of it. CreateChart must run first;
 * LoadImage or UploadScannerMeasurement then fill the point series, and CopyMeasurementRecipes
 * supplies recipe copies and result values. UpdateElements redraws the overlays from the recipes
 * and results. Shared state covers the chart, the tracked data series, the bitmap tile table and
 * two extent records. Those extents feed ZoomToFit and the camera math, and they are rescaled
 * whenever the view switches between 2D and 3D.
 */
using OblaRa.Pilot.Recipe;
using OblaRa.Pilot.Recipe.Utils;
using OblaRa.XYScanner.View.Converters;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.Views.View3D;
using Arction.Wpf.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Windows.Media.Color;
using Graphics = System.Drawing.Graphics;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace OblaRa.XYScanner.Model
{
    /// <summary>
    /// Most members dereference LcUltimate, which is only assigned at the end of CreateChart, so
    /// CreateChart has to be called before any other chart-facing method or property setter.
    /// </summary>
    public class MeasurementEditor
    {
        /// <summary>
        /// Raised by the polygon and line click handlers after they store the clicked recipe in
        /// LastActiveRecipe, so subscribers read that field to learn which recipe was hit.
        /// </summary>
        public event PolygonClicked PolygonClickedEvent;
        /// <summary>
        /// Keyed by recipe name. UpdateElement and UpdateAreaResults skip every recipe whose name
        /// is not in this table, so removing a name hides both its shape and its result marker.
        /// </summary>
        private readonly Dictionary<string, BatchMeasurementRecipe> visibleRecipes = new Dictionary<string, BatchMeasurementRecipe>();
        public BatchMeasurementRecipe LastActiveRecipe;
        /// <summary>
        /// Shared by all instances and set by every constructor call. It is passed to PointCloud
        /// and also caps the number of points that UploadScannerMeasurement keeps.
        /// </summary>
        private static int physicalMem;
        readonly MicrometerToUnitConverter mmToUnitConverter = new MicrometerToUnitConverter();
        /// <summary>
        /// Filled only by CopyMeasurementRecipes with fresh copies, so editing these keys does not
        /// touch the recipe passed in. Each value is a new CSVOut built from the source entry.
        /// </summary>
        public SerializableDictionary<BatchMeasurementRecipe, Out> Recipes = new SerializableDictionary<BatchMeasurementRecipe, Out>();
        public event OblaRa.XYScanner.View.PcdView.RotationUpdated RotationUpdatedEvent;

        /// <summary>
        /// False when the chart does not exist yet, because the null-conditional comparison yields
        /// false.
        /// </summary>
        public bool Is3D => LcUltimate?.ActiveView == ActiveView.View3D;

        /// <summary>
        /// Each loaded data block adds one series to this list and one to series2DList. Result
        /// markers that are added to the chart later are not tracked here, which lets
        /// UpdateElements, LcUltimate_SizeChanged and UpdateFreeformPointLineSeries trim the chart
        /// collections back down to these counts.
        /// </summary>
        private List<PointLineSeries3D> series3DList = new List<PointLineSeries3D>();
        private List<FreeformPointLineSeries> series2DList = new List<FreeformPointLineSeries>();

        /// <summary>
        /// Nine bitmap levels. Each level maps a tile index to a stretched bitmap annotation, and
        /// index 0 of every level is created in CreateChart with zero bounds.
        /// </summary>
        private Dictionary<int, AnnotationXY>[] annotations = new Dictionary<int, AnnotationXY>[9];

        /// <summary>
        /// Measurement results keyed by recipe name, each a list of values read by position. These
        /// lists supply correction offsets, marker positions and label numbers.
        /// </summary>
        private Dictionary<string, List<double>> AreaResults;

        /// <summary>
        /// Stores each line collection's title position in axis values, so the axis range handlers
        /// can turn it back into pixels after a zoom or pan and keep the title attached to its
        /// line.
        /// </summary>
        private Dictionary<Arction.Wpf.Charting.SeriesXY.LineCollection, Point> RecipeAutoPosition;
        private BatchMeasurementRecipe activeRecipe;

        private LightningChartUltimate LcUltimate;

        /// <summary>
        /// Centre of the last 3D polygon the mouse passed over, as computed by Get3DMouseLocation.
        /// GetMouseCoordinates returns its X and Z in the 3D view.
        /// </summary>
        private SeriesPointCompactColored3D point3DCopy;

        /// <summary>
        /// Extent of the data plus the recipe overlays. ZoomToFit, ResetZoom and the camera view
        /// point percentages are computed from it.
        /// </summary>
        private Point3DMinMax point3DMinMax;
        /// <summary>
        /// Extent of the loaded points only. DisplaySpecificationSpan copies it into point3DMinMax
        /// before the overlays widen that copy.
        /// </summary>
        private Point3DMinMax point3DMinMaxForScanner;
        /// <summary>
        /// Intensity range of a CSV cloud, collected in a first pass so that the second pass can
        /// map each intensity onto the colour map.
        /// </summary>
        private IntensityMinMax intensityMinMax;

        int pixelSize = 2;
        /// <summary>
        /// Divides the 3D view dimensions in CreateChart. It is 12 with imperial units and 2
        /// otherwise.
        /// </summary>
        private int threedPixelSizeMultiplier;

        /// <summary>
        /// Camera state mirrored from the chart and reported through RotationUpdatedEvent. The
        /// viewPoint fields hold the camera target as a percentage of the largest absolute extent
        /// on each axis.
        /// </summary>
        double rotationX;
        double rotationY;
        double rotationZ;
        double viewDistace = 10;
        double viewPointX;
        double viewPointY;
        double viewPointZ;

        bool zoomMode;
        private DrawToolMode toolMode;
        /// <summary>
        /// True between mouse down and mouse up, whatever the tool. While it is set, UpdateRotation
        /// and UpdateViewPoint ignore calls, so outside values cannot fight a drag in progress.
        /// </summary>
        private bool panning;
        /// <summary>
        /// Set once by the first AfterRendering event. Until then ZoomToFit, UpdateElements and
        /// DisplaySpecificationSpan return without doing anything.
        /// </summary>
        private bool UserSettingHasBeenLoaded;
        /// <summary>
        /// Makes the size-change handler run ZoomToFit only once, on the first resize after user
        /// settings have loaded.
        /// </summary>
        private bool SizeChangeLoadDataComplete;
        /// <summary>
        /// Visible X-axis span, refreshed on zoom, pan, first resize and GetBorderWidth.
        /// </summary>
        double elementWidth;

        private NLog.Logger Logger => AppServices.Logger;

        public MeasurementEditor()
        {
            // Reads the installed memory through a helper and narrows it to int for physicalMem.
            Utils.GetPhysicallyInstalledSystemMemory(out long memory);
            physicalMem = (int)memory;
        }

        /// <summary>
        /// Any tool other than None takes the left mouse button away from zoom and pan, so a drag
        /// can draw a shape. Setting None reassigns ZoomMode to itself, which reapplies its setter
        /// and restores the button actions for the current zoom state.
        /// </summary>
        public DrawToolMode ToolMode
        {
            get => toolMode;
            set
            {
                toolMode = value;
                if (toolMode == DrawToolMode.None)
                {
                    ZoomMode = ZoomMode;
                    return;
                }

                LcUltimate.ViewXY.ZoomPanOptions.LeftMouseButtonAction = MouseButtonAction.None;
            }
        }

        /// <summary>
        /// Configures both views of a new chart, wires its events, stores it in LcUltimate and
        /// returns it. The chart is also seeded with one empty 3D series, one empty 2D series and a
        /// tile 0 for each of the nine bitmap levels.
        /// </summary>
        public Arction.Wpf.Charting.LightningChartUltimate CreateChart()
        {
            var chart = new Arction.Wpf.Charting.LightningChartUltimate();

            chart.ChartMessage += Chart_ChartMessage;

            RecipeAutoPosition = new Dictionary<Arction.Wpf.Charting.SeriesXY.LineCollection, Point>();

            chart.BeginUpdate();

            chart.Title = new ChartTitle { Text = string.Empty };
            chart.ColorTheme = ColorTheme.LightGray;
            chart.ChartBackground = new Fill { Color = System.Windows.Media.Colors.White, GradientFill = GradientFill.Solid };

            chart.Background = System.Windows.Media.Brushes.White;
            chart.ViewXY.GraphBackground.Color = System.Windows.Media.Colors.White;
            chart.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            chart.ActiveView = ActiveView.ViewXY;

            var view3d = chart.View3D;

            // A nearly transparent light grey for the 3D scale nibs.
            var colorAxis = System.Windows.Media.Color.FromArgb(20, 240, 240, 240);

            // In 3D, the chart's Y axis is titled and used as Z (height), and the chart's Z axis
            // is used as Y. The data loaders and the result markers follow this same swap.
            var axisX = view3d.XAxisPrimary3D;
            axisX.ValueType = AxisValueType.Number;
            axisX.Title.Text = "X " + mmToUnitConverter.GetUnitSymbol() + StringTableLoader.GetString(56032);
            axisX.MouseInteraction = false;
            axisX.ScaleNibs.Color = colorAxis;
            axisX.AxisThickness = 0.01;
            axisX.AutoDivSpacing = true;

            var axisY = view3d.YAxisPrimary3D;
            axisY.ValueType = AxisValueType.Number;
            axisY.Title.Text = "Z " + mmToUnitConverter.GetUnitSymbol() + StringTableLoader.GetString(56032);
            axisY.MouseInteraction = false;
            axisY.ScaleNibs.Color = colorAxis;
            axisY.AxisThickness = 0.01;
            axisY.AutoDivSpacing = true;

            var axisZ = view3d.ZAxisPrimary3D;
            axisZ.ValueType = AxisValueType.Number;
            axisZ.Title.Text = "Y " + mmToUnitConverter.GetUnitSymbol() + StringTableLoader.GetString(56032);
            // Y runs reversed in both views, so the plan view keeps the same orientation as the 2D
            // chart, whose Y axis is also reversed.
            axisZ.Reversed = true;
            axisZ.MouseInteraction = false;
            axisZ.AutoDivSpacing = true;
            axisZ.ScaleNibs.Color = colorAxis;
            axisZ.AxisThickness = 0.01;
            axisZ.Location = AxisZLocation3D.Zero;

            // Starting ranges before any data is loaded. ZoomToFit replaces them from the extents
            // once data and settings are present.
            axisX.SetRange(0, mmToUnitConverter.ScaleToCoarse(50000));
            axisY.SetRange(0, mmToUnitConverter.ScaleToCoarse(50000));
            axisZ.SetRange(0, mmToUnitConverter.ScaleToCoarse(10000));

            threedPixelSizeMultiplier = AppServices.Settings.ImperialUnits ? 12 : 2;

            // View box size in coarse units divided by the unit multiplier, which keeps the box
            // proportions apart from the unit system.
            view3d.Dimensions.X = (float)mmToUnitConverter.ScaleToCoarse(2000) / threedPixelSizeMultiplier;
            view3d.Dimensions.Y = (float)mmToUnitConverter.ScaleToCoarse(1000) / threedPixelSizeMultiplier;
            view3d.Dimensions.Z = (float)mmToUnitConverter.ScaleToCoarse(1000) / threedPixelSizeMultiplier;

            view3d.LegendBox.Visible = false;

            foreach (var wall in view3d.GetWalls())
            {
                wall.Visible = false;
            }

            // The camera looks at the origin from ScaleToCoarse(5000) away with zero Euler angles.
            // UpdateRotation and UpdateViewPoint change it later.
            view3d.Camera.Target = new PointFloatXYZ(0f, 0f, 0f);
            view3d.Camera.MinimumViewDistance = 0;
            view3d.Camera.ViewDistance = mmToUnitConverter.ScaleToCoarse(5000);
            view3d.Camera.SetEulerAngles(0, 0, 0);
            view3d.Camera.FieldOfViewAngle = 60;

            view3d.CameraViewChanged += View3d_CameraViewChanged;

            //add series to chart
            Add3DSeries(chart);

            view3d.ZoomPanOptions.MiddleMouseButtonAction = MouseButtonAction3D.None;

            // This setup runs before the annotation tiles exist, so HasBitmap returns false inside
            // Add2DSeries and the first 2D series really is added to the chart.
            var view2d = chart.ViewXY;

            var axisXView = view2d.XAxes[0];
            axisXView.ValueType = AxisValueType.Number;
            axisXView.Title.Text = "X " + mmToUnitConverter.GetUnitLabel() + StringTableLoader.GetString(56032);
            // The range handlers move line-collection titles back to their stored axis positions
            // each time either axis changes.
            axisXView.RangeChanged += AxisXView_RangeChanged;

            var axisYView = view2d.YAxes[0];
            axisYView.ValueType = AxisValueType.Number;
            axisYView.Title.Text = "Y " + mmToUnitConverter.GetUnitLabel() + StringTableLoader.GetString(56032);
            axisYView.Reversed = true;
            axisYView.RangeChanged += AxisYView_RangeChanged;

            //create data series to hold data points
            Add2DSeries(chart);

            // Creates tile 0 for each of the nine levels. LoadSingleBitmap reuses that tile for
            // index 0 instead of creating a new one.
            for (int i = 0; i < annotations.Length; i++)
            {
                AddAnnotation(i, 0, view2d);
            }

            view2d.LegendBoxes[0].Visible = false;
            // Equal scales keep one unit the same length on both axes. ZoomToFit in 2D relies on
            // this and gives both axes one shared range.
            view2d.ZoomPanOptions.AspectRatioOptions.AspectRatio = ViewAspectRatio.EqualScales;
            view2d.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH = 1.0;
            view2d.ZoomPanOptions.MiddleMouseButtonAction = MouseButtonAction.None;
            view2d.Zoomed += View2d_Zoomed;
            view2d.Panned += View2d_Panned;

            chart.AfterRendering += Chart_AfterRendering;
            chart.SizeChanged += LcUltimate_SizeChanged;

            // LcUltimate is assigned only after EndUpdate, and ZoomMode is set after that because
            // its setter dereferences LcUltimate.
            chart.EndUpdate();
            LcUltimate = chart;

            ZoomMode = false;

            return chart;
        }
        #region Mouse Events
        /// <summary>
        /// Marks a drag as active for every tool. For any tool other than None, it also takes the
        /// left button away from pan or zoom again, in case ZoomMode restored it in between.
        /// </summary>
        public void ChartOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            panning = true;
            switch (ToolMode)
            {
                case DrawToolMode.None:
                    return;
                default:
                    LcUltimate.ViewXY.ZoomPanOptions.LeftMouseButtonAction = MouseButtonAction.None;
                    break;
            }
        }

        /// <summary>
        /// Ends the drag flag. After a drawing tool's drag, the ZoomMode self-assignment puts the
        /// mouse button actions back.
        /// </summary>
        public void ChartOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            panning = false;
            switch (ToolMode)
            {
                case DrawToolMode.None:
                    return;
                default:
                    ZoomMode = ZoomMode;
                    break;
            }
        }

        /// <summary>
        /// Only acts in the 3D view, where it remembers the centre of the first polygon found under
        /// the cursor. If no polygon is under the cursor, point3DCopy keeps its earlier value.
        /// </summary>
        public void ChartOnMouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(LcUltimate);

            if (LcUltimate.ActiveView != ActiveView.View3D)
            {
                return;
            }

            foreach (var polygon3D in LcUltimate.View3D.Polygons)
            {
                if (polygon3D.IsMouseOver((int)position.X, (int)position.Y))
                {
                    point3DCopy = Get3DMouseLocation(polygon3D);
                    return;
                }
            }
        }
        #endregion
        #region Series
        /// <summary>
        /// Creates a colour-per-point rectangle series on the primary 2D axes and returns it as the
        /// last entry of series2DList. While a bitmap is loaded, the series is tracked but not
        /// added to the chart, so only the bitmap is drawn. The points still count toward the
        /// extents and FindTemplateArea.
        /// </summary>
        public FreeformPointLineSeries Add2DSeries(Arction.Wpf.Charting.LightningChartUltimate chart)
        {
            var series = new FreeformPointLineSeries(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0])
            {
                MouseInteraction = false,
                LineVisible = false,
                PointsVisible = true,
                PointStyle = { Width = PixelSize, Height = PixelSize, Shape = Shape.Rectangle, GradientFill = GradientFillPoint.Solid, BorderWidth = 0 },
                IndividualPointColoring = PointColoringTarget.Fill
            };

            if (!HasBitmap())
            {
                chart.ViewXY.FreeformPointLineSeries.Add(series);
            }

            series2DList.Add(series);

            return series2DList[series2DList.Count - 1];
        }

        /// <summary>
        /// Creates a compact coloured 3D point series drawn with flat 2D shapes of PixelSize and
        /// returns it as the last entry of series3DList. Unlike the 2D series, it is added to the
        /// chart every time.
        /// </summary>
        public PointLineSeries3D Add3DSeries(Arction.Wpf.Charting.LightningChartUltimate chart)
        {
            var series3D = new PointLineSeries3D(chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
            {
                Title = { Text = "Series3D" },
                ShowInLegendBox = false,
                IndividualPointColors = true,
                LineVisible = false,
                PointsType = PointsType3D.CompactPointsColored
            };

            series3D.PointStyle.Shape2D.Height = PixelSize;
            series3D.PointStyle.Shape2D.Width = PixelSize;
            series3D.PointStyle.ShapeType = ShapeType.Shape2D;

            chart.View3D.PointLineSeries3D.Add(series3D);

            series3DList.Add(series3D);

            return series3DList[series3DList.Count - 1];
        }

        /// <summary>
        /// Clears the current data and then loads either a CSV point cloud or a bitmap, chosen by
        /// extension without regard to case. Any other extension loads nothing but still recomputes
        /// the extents and fits the zoom. The method returns true in every case.
        /// </summary>
        public bool LoadImage(string imageName)
        {
            LcUltimate.BeginUpdate();

            DeleteData();

            string ex = Path.GetExtension(imageName)?.ToLower();
            if (ex != null)
            {
                string ext = ex.ToLower();
                if (ext == ".csv")
                {
                    var pointCloud = new PointCloud(imageName, physicalMem);

                    // Points are handled in blocks of PointCloud.MaxBlockSize, and each block
                    // becomes its own 3D and 2D series pair. For example, 250 points with a block
                    // size of 100 give count 3 and blocks of 100, 100 and 50. With exactly 200
                    // points, count is still 3 and the last block is empty.
                    int count = pointCloud.Count / PointCloud.MaxBlockSize + 1;

                    // First pass only collects the intensity minimum and maximum, because the
                    // colour of each point depends on the full range.
                    for (int i = 0; i < count; i++)
                    {
                        int blockSize = i == count - 1 ? pointCloud.Count % PointCloud.MaxBlockSize : PointCloud.MaxBlockSize;

                        for (int j = 0; j < blockSize; j++)
                        {
                            var item = pointCloud.GetPoint(i * PointCloud.MaxBlockSize + j);
                            SetRange(item.Intensity);
                        }
                    }

                    // Second pass builds each block's array and hands it to Set3DSeries. That
                    // method adds the 3D series and a matching 2D series converted from it.
                    for (int i = 0; i < count; i++)
                    {
                        int blockSize = i == count - 1 ? pointCloud.Count % PointCloud.MaxBlockSize : PointCloud.MaxBlockSize;

                        SeriesPointCompactColored3D[] series3DCmoactColored = new SeriesPointCompactColored3D[blockSize];

                        for (int j = 0; j < blockSize; j++)
                        {
                            var item = pointCloud.GetPoint(i * PointCloud.MaxBlockSize + j);

                            // The file's Y is negated into the chart's Z axis and its Z is negated
                            // into the chart's Y (height), matching the axis swap set up in
                            // CreateChart.
                            series3DCmoactColored[j].X = (float)mmToUnitConverter.ScaleToCoarse(item.X);
                            series3DCmoactColored[j].Z = (float)mmToUnitConverter.ScaleToCoarse(-item.Y);
                            series3DCmoactColored[j].Y = (float)mmToUnitConverter.ScaleToCoarse(-item.Z);

                            // The colour is picked by where the intensity falls between the
                            // minimum and maximum from the first pass, and it is stored as a
                            // packed ARGB integer.
                            var color = ColorMap.ValueToColor(item.Intensity, intensityMinMax.Min, intensityMinMax.Max);
                            series3DCmoactColored[j].Color = color.ToArgb();
                        }

                        Set3DSeries(series3DCmoactColored);
                    }
                }
                else if (Path.GetExtension(imageName)?.ToLower() == ".bmp")
                {
                    LoadBitmap(imageName);
                }
            }

            // Passing true rescans the newly loaded points for their extents before ZoomToFit uses
            // those extents.
            DisplaySpecificationSpan(true);
            ZoomToFit();

            LcUltimate.EndUpdate();

            return true;
        }

        /// <summary>
        /// Returns the annotation for tile x at level z. If that tile already exists, the existing
        /// one is returned, and levels beyond the ninth return null. A new tile gets a level
        /// dictionary if needed, a red border, a stretched bitmap fill behind the data and zero
        /// bounds until LoadSingleBitmap sizes it.
        /// </summary>
        private AnnotationXY AddAnnotation(int z, int x, ViewXY view)
        {
            var range = z + 1;
            AnnotationXY annotation;

            if (range > annotations.Length)
            {
                return null;
            }

            var levelAnnotations = annotations[z];

            if (levelAnnotations == null)
            {
                annotations[z] = new Dictionary<int, AnnotationXY>();
            }

            if (annotations[z].ContainsKey(x))
            {
                return annotations[z][x];
            }

            var tempAnnotation = new AnnotationXY(view, view.XAxes[0], view.YAxes[0])
            {
                Sizing = AnnotationXYSizing.AxisValuesBoundaries
            };

            // The tile is drawn only through its bitmap fill. The plain fill colour is
            // transparent, so an empty tile shows nothing but its border.
            tempAnnotation.Fill.Style = RectFillStyle.Bitmap;
            tempAnnotation.Fill.Bitmap.Layout = BitmapFillLayout.Stretch;
            tempAnnotation.Fill.Color = System.Windows.Media.Colors.Transparent;
            tempAnnotation.Fill.GradientFill = GradientFill.Solid;
            tempAnnotation.Fill.BitmapSmoothing = BitmapSmoothing.Medium;
            tempAnnotation.Style = AnnotationStyle.Rectangle;
            tempAnnotation.MouseInteraction = false;
            tempAnnotation.Behind = true;

            tempAnnotation.Shadow.Visible = false;
            tempAnnotation.TextStyle.Visible = false;
            tempAnnotation.BorderLineStyle.Width = 1f;
            tempAnnotation.BorderLineStyle.Color = System.Windows.Media.Colors.Red;

            // The tag records level and index as "z-x". For example, tile 3 of level 2 is tagged
            // "2-3".
            tempAnnotation.Tag = z + "-" + x;
            annotation = tempAnnotation;
            annotation.AxisValuesBoundaries.SetValues(0, 0, 0, 0);

            annotations[z].Add(x, annotation);

            view.Annotations.Add(annotation);

            return annotation;
        }

        /// <summary>
        /// Cuts the image into tiles no larger than the render device's maximum texture size,
        /// PNG-encodes each tile into its annotation and places the tiles in axis units from the
        /// image's DPI. Levels are laid out side by side: this level starts at the right edge of
        /// all lower levels' tiles. Any exception ends the load at that point with no report, and
        /// the image is still disposed.
        /// </summary>
        private void LoadSingleBitmap(string imageName, int level)
        {
            int textureHeight = LcUltimate.GetRenderDeviceInfo().TextureMaxHeight;
            int textureWidth = LcUltimate.GetRenderDeviceInfo().TextureMaxWidth;

            // A reported texture limit of 0 is replaced by 16384 pixels per side.
            int height = textureHeight != 0 ? textureHeight : 16384;
            int width = textureWidth != 0 ? textureWidth : 16384;

            double x = 0;
            double y = 0;

            // Starts X at the largest right edge among all tiles of the lower levels. This loop
            // reads tiles by integer key from 0 up to Count - 1, so it expects each lower level's
            // keys to be contiguous.
            for (int i = level - 1; i >= 0; i--)
            {
                for (int j = annotations[i].Values.Count - 1; j >= 0; j--)
                {
                    var xMax = annotations[i][j].AxisValuesBoundaries.XMax;
                    if (xMax > x)
                    {
                        x = xMax;
                    }
                }
            }

            Image image = null;
            try
            {
                image = Image.FromFile(imageName);

                // Integer ceiling division. For example, a 40000 by 10000 pixel image with a 16384
                // limit gives (39999 / 16384) + 1 = 3 columns and (9999 / 16384) + 1 = 1 row.
                int tileColumns = (image.Width - 1) / width + 1;
                int tileRows = (image.Height - 1) / height + 1;

                Bitmap[] tiles = new Bitmap[tileColumns * tileRows];

                for (int i = 0; i < tileColumns; i++)
                {
                    // Before each tile column, X is pushed past the right edge of the tiles already
                    // placed for this level, and Y starts again at the bottom.
                    foreach (var tile in annotations[level].Values)
                    {
                        var xMax = tile.AxisValuesBoundaries.XMax;
                        if (xMax > x)
                        {
                            x = xMax;
                        }
                    }

                    // Each column starts again at Y = 0. For every later row, the inner loop below
                    // raises Y to the top edge of the highest tile already placed beneath it in
                    // that column.
                    y = 0;

                    for (int l = 0; l < tileRows; l++)
                    {
                        // Y accumulates from the top edges of the tiles below in this column,
                        // which stacks the tile rows.
                        for (int m = l - 1; m >= 0; m--)
                        {
                            var yMax = annotations[level][i * tileRows + m].AxisValuesBoundaries.YMax;
                            if (yMax > y)
                            {
                                y = yMax;
                            }
                        }

                        // Tiles are numbered column by column. With 3 rows, column 1 row 2 is
                        // index 1 * 3 + 2 = 5, and this is the index the Y scan above reads back.
                        var index = i * tileRows + l;
                        // The whole file is opened again here only to read its pixel size and DPI,
                        // and it is disposed once the tile size is known.
                        tiles[index] = new Bitmap(imageName);

                        // Pixels divided by DPI give inches, and times 25.4 give millimetres,
                        // split evenly across the tiles. For example, 3000 pixels at 300 DPI over
                        // 1 column give 254 mm for the tile.
                        double tileWidthMm = tiles[index].Width * 25.4 / tiles[index].HorizontalResolution / tileColumns;
                        double tileHeightMm = tiles[index].Height * 25.4 / tiles[index].VerticalResolution / tileRows;

                        // The source rectangle is this tile's slice of the full image, found by
                        // integer division. For example, with a width of 40000 and 3 columns,
                        // column 1 starts at x = 13333 and is 13333 pixels wide, so a leftover
                        // pixel at the right edge is not copied.
                        var precrop = new Size(image.Width / tileColumns, image.Height / tileRows);
                        var pointPre = new System.Drawing.Point(i * image.Width / tileColumns, l * image.Height / tileRows);
                        Size size = new Size(tiles[index].Width / tileColumns, tiles[index].Height / tileRows);
                        tiles[index].Dispose();
                        var point = new System.Drawing.Point(0, 0);
                        Bitmap bitmap = new Bitmap(size.Width, size.Height);

                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            // Nearest-neighbour copying keeps the original pixel values and does
                            // not blend them.
                            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;

                            Rectangle sourceRect = new Rectangle(pointPre.X, pointPre.Y, precrop.Width, precrop.Height);
                            Rectangle destRect = new Rectangle(point.X, point.Y, size.Width, size.Height);

                            graphics.DrawImage(image, destRect, sourceRect, GraphicsUnit.Pixel);
                        }

                        // The tile is PNG-encoded into memory, and the stream is rewound so that
                        // BitmapFrame.Create reads it from the start. The stream is not disposed
                        // here because the annotation's image is created from it.
                        var memoryStream = new MemoryStream();

                        bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                        memoryStream.Position = 0L;
                        bitmap.Dispose();

                        AnnotationXY annotationXY;

                        // Tile 0 of each level already exists from CreateChart. Every other index
                        // is created on demand, or reused if it is already present.
                        if (index == 0)
                        {
                            annotationXY = annotations[level][0];
                        }
                        else
                        {
                            annotationXY = AddAnnotation(level, index, LcUltimate.ViewXY);
                        }

                        if (annotationXY != null)
                        {
                            // Borders are shown only for a single-tile image, so the red outlines
                            // do not cut through a tiled picture.
                            if (tileColumns > 1 || tileRows > 1)
                            {
                                annotationXY.BorderVisible = false;
                            }

                            annotationXY.Fill.Bitmap.Image = BitmapFrame.Create(memoryStream);
                            // Bounds run from the current X and Y by the tile size. The millimetre
                            // size is multiplied by 1000 before ScaleToFine turns it into axis
                            // units.
                            annotationXY.AxisValuesBoundaries.SetValues(x, x + mmToUnitConverter.ScaleToFine(tileWidthMm * 1000), y, y + mmToUnitConverter.ScaleToFine(tileHeightMm * 1000));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The source image is released on success and on failure alike.
                image?.Dispose();
            }
        }

        /// <summary>
        /// Blanks every tile and drops all tiles except index 0 from each level's dictionary, then
        /// loads either one file into level 0 or a set of nine level files. Names that end in a
        /// recognised level suffix switch to the nine-file mode.
        /// </summary>
        public void LoadBitmap(string imageName)
        {
            LcUltimate.BeginUpdate();

            foreach (var dic in annotations)
            {
                if (dic != null)
                {
                    foreach (var aXY in dic.Values)
                    {
                        aXY.Fill.Bitmap.Image = null;
                        aXY.AxisValuesBoundaries.SetValues(0.0, 0.0, 0.0, 0.0);
                    }

                    // The loop stops above index 0, so tile 0 of each level stays as the reusable
                    // first tile.
                    for (int i = dic.Count - 1; i > 0; i--)
                    {
                        dic.Remove(i);
                    }
                }
            }

            // The nine files are named by replacing the character just before ".bmp". For example,
            // "scan_level_3.bmp" loads scan_level_1.bmp through scan_level_9.bmp into levels 0 to
            // 8, and "x_l_0.bmp" loads x_l_1.bmp through x_l_9.bmp.
            if (imageName.EndsWith("level_1.bmp") || imageName.EndsWith("level_2.bmp") || imageName.EndsWith("level_3.bmp") || imageName.EndsWith("level_4.bmp") || imageName.EndsWith("level_5.bmp") || imageName.EndsWith("level_6.bmp") || imageName.EndsWith("level_7.bmp") || imageName.EndsWith("l_0.bmp") || imageName.EndsWith("l_-1.bmp"))
            {
                for (int i = 0; i < annotations.Length; i++)
                {
                    // The same character position is overwritten on each pass, so it does not
                    // matter that imageName is reassigned inside the loop.
                    char[] newImageName = imageName.ToCharArray();
                    switch (i)
                    {
                        case 0:
                            newImageName[imageName.Length - 5] = '1';
                            break;
                        case 1:
                            newImageName[imageName.Length - 5] = '2';
                            break;
                        case 2:
                            newImageName[imageName.Length - 5] = '3';
                            break;
                        case 3:
                            newImageName[imageName.Length - 5] = '4';
                            break;
                        case 4:
                            newImageName[imageName.Length - 5] = '5';
                            break;
                        case 5:
                            newImageName[imageName.Length - 5] = '6';
                            break;
                        case 6:
                            newImageName[imageName.Length - 5] = '7';
                            break;
                        case 7:
                            newImageName[imageName.Length - 5] = '8';
                            break;
                        case 8:
                            newImageName[imageName.Length - 5] = '9';
                            break;
                    }

                    imageName = new string(newImageName);

                    // Each level is loaded after all lower levels, because LoadSingleBitmap places
                    // it to the right of the tiles already loaded for those levels.
                    LoadSingleBitmap(imageName, i);
                }
            }
            else
            {
                LoadSingleBitmap(imageName, 0);
            }

            LcUltimate.EndUpdate();
        }

        /// <summary>
        /// True once tile 0 of level 0 holds an image, which is how Add2DSeries decides to keep
        /// point series out of the chart.
        /// </summary>
        public bool HasBitmap()
        {
            var annotationXYs = annotations?[0];
            var bitmapFrame = annotationXYs == null ? null : annotationXYs[0].Fill.Bitmap.Image;
            return bitmapFrame != null;
        }

        /// <summary>
        /// True only if the first tracked 3D series exists and holds at least one point. Other
        /// series in the list are not checked.
        /// </summary>
        public bool HasPoints()
        {
            var pointLines = series3DList;
            return pointLines?.Count > 0 && series3DList[0].PointsCompactColored.Length > 0;
        }

        /// <summary>
        /// Fits the active view to point3DMinMax once user settings have loaded. In 3D, it sizes
        /// each axis and the view box to 110% of the maximum, resets the camera and zooms to the
        /// dimensions. In 2D, it gives both axes the same range with a 5% margin.
        /// </summary>
        public void ZoomToFit()
        {
            if (!UserSettingHasBeenLoaded)
            {
                return;
            }

            if (Is3D)
            {
                // HasValue skips an axis whose maximum is still zero or still at the reset marker.
                // For example, an XMax of 200 sets the X range and dimension to 0..220.
                if (HasValue(point3DMinMax.XMax))
                {
                    var x = (float)(1.1 * point3DMinMax.XMax);
                    LcUltimate.View3D.XAxisPrimary3D.SetRange(0, x);
                    LcUltimate.View3D.Dimensions.X = x;
                }

                if (HasValue(point3DMinMax.ZMax))
                {
                    var z = (float)(1.1 * point3DMinMax.ZMax);
                    LcUltimate.View3D.ZAxisPrimary3D.SetRange(0, z);
                    LcUltimate.View3D.Dimensions.Z = z;
                }

                if (HasValue(point3DMinMax.YMax))
                {
                    var y = (float)(1.1 * point3DMinMax.YMax);
                    LcUltimate.View3D.YAxisPrimary3D.SetRange(0, y);
                    LcUltimate.View3D.Dimensions.Y = y;
                }

                // The camera distance is 110% of the larger of the X and Z spans. The rotation is
                // applied without its own update batch, because callers such as LoadImage and
                // ResetZoom already hold one.
                var distance = 1.1 * Math.Max(point3DMinMax.XMax - point3DMinMax.XMin, point3DMinMax.ZMax - point3DMinMax.ZMin);

                UpdateRotation(90, 90, 90, distance, false);
                RotationUpdatedEvent?.Invoke(rotationX, rotationY, rotationZ, viewDistace, viewPointX, viewPointY, viewPointZ);

                LcUltimate.View3D.ZoomToFit(ZoomArea3D.Dimensions);
            }
            else
            {
                // One range covers both axes, from the lower of the X and Z minimums to the higher
                // of their maximums, which matches the equal-scale aspect ratio.
                var minX = mmToUnitConverter.ScaleFromFine(Math.Min(point3DMinMax.XMin, point3DMinMax.ZMin));
                var maxX = mmToUnitConverter.ScaleFromFine(Math.Max(point3DMinMax.XMax, point3DMinMax.ZMax));

                // For example, scaled extents of 0 and 200 give an offset of 10 and a range of
                // -10..210 on both axes.
                var offset = 0.05 * (maxX - minX);

                LcUltimate.ViewXY.XAxes[0].SetRange(minX - offset, maxX + offset);
                LcUltimate.ViewXY.YAxes[0].SetRange(minX - offset, maxX + offset);
            }
        }
        #endregion
        #region Recipe UI
        /// <summary>
        /// Stores the active recipe and then, once settings have loaded, rebuilds every recipe
        /// shape and result marker for the active view. The result markers are drawn after all the
        /// shapes. Before the first render it only records the recipe, and Chart_AfterRendering
        /// repeats the call later.
        /// </summary>
        public void UpdateElements(LightningChartUltimate chart, BatchMeasurementRecipe activeRecipe)
        {
            this.activeRecipe = activeRecipe;

            if (!UserSettingHasBeenLoaded)
            {
                return;
            }

            chart.BeginUpdate();

            // In 3D only the polygons are cleared, and stale 3D result markers are trimmed by
            // LcUltimate_SizeChanged instead.
            if (Is3D)
            {
                chart.ChartBackground = new Fill { Color = System.Windows.Media.Colors.White, GradientFill = GradientFill.Solid };
                chart.Background = System.Windows.Media.Brushes.White;
                chart.View3D.Polygons.Clear();
            }
            else
            {
                chart.ChartBackground = new Fill { Color = System.Windows.Media.Colors.White, GradientFill = GradientFill.Solid };
                chart.Background = System.Windows.Media.Brushes.White;
                chart.ViewXY.GraphBackground.Color = System.Windows.Media.Colors.White;
                chart.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
                chart.ViewXY.PolygonSeries.Clear();
                // Result markers are appended after the tracked data series, so trimming the
                // collection back to series2DList.Count removes the markers from the previous pass
                // and keeps the data.
                while (chart.ViewXY.FreeformPointLineSeries.Count > series2DList.Count)
                {
                    chart.ViewXY.FreeformPointLineSeries.RemoveAt(chart.ViewXY.FreeformPointLineSeries.Count - 1);
                }
                chart.ViewXY.LineCollections.Clear();
            }

            // Fit-plane recipes are processed first, so their shapes enter the collections ahead
            // of the other recipes.
            foreach (var item in Recipes)
            {
                if (item.Key is BatchFitPlaneRecipe)
                {
                    UpdateElement(chart, activeRecipe?.Name, item.Key);
                }
            }

            foreach (var item in Recipes)
            {
                if (!(item.Key is BatchFitPlaneRecipe))
                {
                    UpdateElement(chart, activeRecipe?.Name, item.Key);
                }
            }

            foreach (var item in Recipes)
            {
                UpdateAreaResults(chart, item.Key);
            }

            // False keeps the stored point extents and only widens them by the shapes that were
            // just drawn.
            DisplaySpecificationSpan(false);

            chart.EndUpdate();
        }

        /// <summary>
        /// Draws one visible recipe, picking its colour from its type or marking it as the active
        /// one. The recipe area is shifted by the first value of the results named in CorrectionX
        /// and CorrectionY. A missing or empty correction name leaves that offset at 0.
        /// </summary>
        public void UpdateElement(LightningChartUltimate chart, string activeRecipe, BatchMeasurementRecipe recipe)
        {
            bool current = recipe.Name == activeRecipe;

            var x = 0d;
            var y = 0d;

            if (!visibleRecipes.ContainsKey(recipe.Name))
            {
                return;
            }

            if (AreaResults != null)
            {
                if (!string.IsNullOrEmpty(recipe.CorrectionX) && AreaResults.ContainsKey(recipe.CorrectionX))
                {
                    x = AreaResults[recipe.CorrectionX][0];
                }

                if (!string.IsNullOrEmpty(recipe.CorrectionY) && AreaResults.ContainsKey(recipe.CorrectionY))
                {
                    y = AreaResults[recipe.CorrectionY][0];
                }
            }

            // The active recipe is drawn in crimson before any type is tested. A recipe that
            // matches none of the listed types is drawn in black.
            Color color;
            if (current)
            {
                color = Colors.Crimson;
            }
            else if (recipe is BatchAveragePointRecipe)
            {
                color = Colors.CornflowerBlue;
            }
            else if (recipe is BatchFitPlaneRecipe)
            {
                color = Colors.LightBlue;
            }
            else if (recipe is BatchAreaMeasurementRecipe)
            {
                color = Colors.BurlyWood;
            }
            else if (recipe is BatchProfileMeasurementRecipe)
            {
                color = Colors.LightSeaGreen;
            }
            else
            {
                color = Colors.Black;
            }

            // In 3D every recipe type goes to Update3DElement. In 2D, profile recipes go to the
            // line drawer and everything else goes to the area drawer.
            if (Is3D)
            {
                Update3DElement(chart, recipe, x, y, color);
            }
            else if (recipe is BatchProfileMeasurementRecipe)
            {
                Update2DLineElement(chart, recipe, x, y, color);
            }
            else
            {
                Update2DAreaElement(chart, recipe, x, y, color);
            }
        }

        /// <summary>
        /// Adds a half-transparent vertical prism for an area recipe, or for a profile recipe, over
        /// heights from 0 to ScaleToCoarse(1000). The polygon's tag holds the recipe so a click can
        /// report it. Any other type ends with no points and nothing is added.
        /// </summary>
        public void Update3DElement(LightningChartUltimate chart, BatchMeasurementRecipe recipe, double xCorrection, double yCorrection, Color recipeColor)
        {
            var points = new Polygon3DPoint[]
            {
            };

            switch (recipe)
            {
                case BatchAreaMeasurementRecipe bamr:
                    RectArea rect = new RectArea
                    {
                        Left = bamr.RectArea.Left + xCorrection,
                        Right = bamr.RectArea.Right + xCorrection,
                        Top = bamr.RectArea.Top + yCorrection,
                        Bottom = bamr.RectArea.Bottom + yCorrection
                    };
                    // The corrected rectangle is a new object, so converting it to coarse units
                    // does not alter the recipe's own area.
                    mmToUnitConverter.ConvertRectToCoarse(rect);

                    points = new[]
                    {
                        new Polygon3DPoint(rect.Left, rect.Top),
                        new Polygon3DPoint(rect.Left, rect.Bottom),
                        new Polygon3DPoint(rect.Right, rect.Bottom),
                        new Polygon3DPoint(rect.Right, rect.Top),
                    };
                    break;
                case BatchProfileMeasurementRecipe bpmr:
                    var batchStartX = mmToUnitConverter.ScaleToCoarse(bpmr.BatchProfile.StartX);
                    var batchStartY = mmToUnitConverter.ScaleToCoarse(bpmr.BatchProfile.StartY);
                    var batchEndX = mmToUnitConverter.ScaleToCoarse(bpmr.BatchProfile.EndX);
                    var batchEndY = mmToUnitConverter.ScaleToCoarse(bpmr.BatchProfile.EndY);

                    // The profile's start and end points become a flat triangle whose first point
                    // is repeated. For example, a start at (0,0) and an end at (30,0) give the
                    // points (0,0), (30,0) and (0,0).
                    points = new[]
                    {
                        new Polygon3DPoint(batchStartX, batchStartY),
                        new Polygon3DPoint(batchEndX,   batchEndY),
                        new Polygon3DPoint(batchStartX, batchStartY),		// Polygon must have at least 3 points -> triangle
                    };
                    break;
            }

            if (points.Length == 0)
            {
                return;
            }

            var polygon3D = new Polygon3D(chart.View3D)
            {
                Points = points,
                Material = { DiffuseColor = Color.FromArgb(125, recipeColor.R, recipeColor.G, recipeColor.B) },
                MouseInteraction = true,
                YMin = 0,
                YMax = mmToUnitConverter.ScaleToCoarse(1000),
                Tag = recipe
            };
            polygon3D.MouseClick += Poly3D_MouseClick;
            chart.View3D.Polygons.Add(polygon3D);
        }

        /// <summary>
        /// Draws only BatchAreaMeasurementRecipe types, as a labelled half-transparent rectangle
        /// shifted by the correction offsets. Its tag holds the recipe so Poly3D_MouseClick can
        /// report it in 2D.
        /// </summary>
        public void Update2DAreaElement(LightningChartUltimate chart, BatchMeasurementRecipe recipe, double xCorrection, double yCorrection, Color recipeColor)
        {
            if (!(recipe is BatchAreaMeasurementRecipe bmr))
            {
                return;
            }

            RectArea rect = new RectArea
            {
                Left = bmr.RectArea.Left + xCorrection,
                Right = bmr.RectArea.Right + xCorrection,
                Top = bmr.RectArea.Top + yCorrection,
                Bottom = bmr.RectArea.Bottom + yCorrection
            };

            var poly2D = new PolygonSeries()
            {
                Title =
                {
                    Visible = true,
                    Text = recipe.Name,
                    Color = System.Windows.Media.Colors.Blue,
                    AutoPlacement = true
                },
                MouseInteraction = true,
                Fill = new Fill {Color = Color.FromArgb(125, recipeColor.R, recipeColor.G, recipeColor.B)},
                Border = {Color = recipeColor},
                Tag = recipe,
                Points = new PointDouble2D[]
                {
                    new PointDouble2D(rect.Left, rect.Top),
                    new PointDouble2D(rect.Left, rect.Bottom),
                    new PointDouble2D(rect.Right, rect.Bottom),
                    new PointDouble2D(rect.Right, rect.Top)
                }
            };

            poly2D.Title.Font.Size = 12;
            poly2D.Title.Shadow.Style = TextShadowStyle.Soft;

            // Fit-plane recipes with stored results get four values appended to the title, each
            // formatted by Nim to three decimals.
            if (AreaResults != null && recipe is BatchFitPlaneRecipe && AreaResults.ContainsKey(recipe.Name))
            {
                poly2D.Title.Text += " {" + Nim(AreaResults[recipe.Name][0]) + ", " + Nim(AreaResults[recipe.Name][1]) + ", " + Nim(AreaResults[recipe.Name][2]) + ", " + Nim(AreaResults[recipe.Name][3]) + "}";
            }

            if (poly2D.Points.Length == 0)
            {
                return;
            }
            poly2D.MouseClick += Poly3D_MouseClick;
            chart.ViewXY.PolygonSeries.Add(poly2D);
        }

        /// <summary>
        /// Draws a knee-point profile recipe as thick segments for the reference target, an
        /// optional second target and the ROI, plus a thinner arrow along the whole profile. Other
        /// profile types return without drawing anything. Each segment's ends are found by
        /// measuring a distance along the profile direction from its start point.
        /// </summary>
        public void Update2DLineElement(LightningChartUltimate chart, BatchMeasurementRecipe recipe, double xCorrection, double yCorrection, Color recipeColor)
        {
            if (!(recipe is BatchKneepointRecipe bmr))
            {
                return;
            }

            var startX = bmr.BatchProfile.StartX;
            var startY = bmr.BatchProfile.StartY;
            var endX = bmr.BatchProfile.EndX;
            var endY = bmr.BatchProfile.EndY;

            // For example, a profile from (0,0) to (3,4) with target positions 10 and 20 gives
            // segment ends at (6,8) and (12,16).
            Point startPosition = TwoDLineElementPoint(startX, startY, endX, endY, bmr.ReferenceTarget.StartPosition);
            Point endPosition = TwoDLineElementPoint(startX, startY, endX, endY, bmr.ReferenceTarget.EndPosition);

            // The title is placed at the segment midpoint converted to pixels, moved 40 pixels to
            // the left.
            var annotationXValue = (int)chart.ViewXY.XAxes[0].ValueToCoord((startPosition.X + endPosition.X) / 2, true) - 40;
            var annotationYValue = (int)chart.ViewXY.YAxes[0].ValueToCoord((startPosition.Y + endPosition.Y) / 2, true);

            var series = new LineCollection()
            {
                MouseInteraction = false,
                Tag = recipe,
                Title =
                {
                    Text = $"{bmr.ReferenceTarget.StartPosition}-{bmr.ReferenceTarget.EndPosition}",
                    Color = System.Windows.Media.Colors.BlueViolet,
                    HorizontalAlign = AlignmentHorizontal.Center,
                    VerticalAlign = AlignmentVertical.Bottom,
                    Offset = new PointIntXY(chart, annotationXValue, annotationYValue),
                    Visible = true,
                    MouseInteraction = false,
                    Font = new WpfFont { Size = 12 },
                    Shadow = new TextShadow { Style = TextShadowStyle.Soft }
                },
                Lines = new[]
                {
                    new SegmentLine(startPosition.X, startPosition.Y, endPosition.X, endPosition.Y),
                },
                LineStyle = new Arction.Wpf.Charting.LineStyle() { Color = System.Windows.Media.Colors.BlueViolet, Width = 15 }
            };

            chart.ViewXY.LineCollections.Add(series);
            // The pixel offset is turned back into axis values and stored, so
            // AxisXView_RangeChanged and AxisYView_RangeChanged can re-place the title after the
            // axes change.
            LcUltimate.ViewXY.XAxes[0].CoordToValue(series.Title.Offset.X, out double titleX, false);
            LcUltimate.ViewXY.YAxes[0].CoordToValue(series.Title.Offset.Y, out double titleY, false);
            RecipeAutoPosition[series] = new Point(titleX, titleY);

            // The second reference segment is drawn only when both of its positions are nonzero.
            if (Math.Abs(bmr.ReferenceTarget.StartPosition2) > double.Epsilon && Math.Abs(bmr.ReferenceTarget.EndPosition2) > double.Epsilon)
            {
                Point startPosition2 = TwoDLineElementPoint(startX, startY, endX, endY, bmr.ReferenceTarget.StartPosition2);
                Point endPosition2 = TwoDLineElementPoint(startX, startY, endX, endY, bmr.ReferenceTarget.EndPosition2);

                var annotationXValue2 = (int)chart.ViewXY.XAxes[0].ValueToCoord((startPosition2.X + endPosition2.X) / 2, true) - 40;
                var annotationYValue2 = (int)chart.ViewXY.YAxes[0].ValueToCoord((startPosition2.Y + endPosition2.Y) / 2, true);

                series = new LineCollection()
                {
                    MouseInteraction = false,
                    Tag = recipe,
                    Title =
                    {
                        Text = $"{bmr.ReferenceTarget.StartPosition2}-{bmr.ReferenceTarget.EndPosition2}",
                        Color = System.Windows.Media.Colors.BlueViolet,
                        HorizontalAlign = AlignmentHorizontal.Center,
                        VerticalAlign = AlignmentVertical.Bottom,
                        Offset = new PointIntXY(chart, annotationXValue2, annotationYValue2),
                        Visible = true,
                        MouseInteraction = false,
                        Font = new WpfFont { Size = 12 },
                        Shadow = new TextShadow { Style = TextShadowStyle.Soft }
                    },
                    Lines = new[]
                    {
                        new SegmentLine(startPosition2.X, startPosition2.Y, endPosition2.X, endPosition2.Y),
                    },
                    LineStyle = new Arction.Wpf.Charting.LineStyle() { Color = System.Windows.Media.Colors.BlueViolet, Width = 15 }
                };

                chart.ViewXY.LineCollections.Add(series);
                LcUltimate.ViewXY.XAxes[0].CoordToValue(series.Title.Offset.X, out titleX, false);
                LcUltimate.ViewXY.YAxes[0].CoordToValue(series.Title.Offset.Y, out titleY, false);
                RecipeAutoPosition[series] = new Point(titleX, titleY);
            }

            // The ROI segment is drawn in firebrick, and its label is prefixed with "ROI".
            var startsUpAndDownPosition = TwoDLineElementPoint(startX, startY, endX, endY, bmr.Roi.StartPosition);
            var endsUpAndDownPosition = TwoDLineElementPoint(startX, startY, endX, endY, bmr.Roi.EndPosition);

            var annotationXValue3 = (int)chart.ViewXY.XAxes[0].ValueToCoord((startsUpAndDownPosition.X + endsUpAndDownPosition.X) / 2, true) - 40;
            var annotationYValue3 = (int)chart.ViewXY.YAxes[0].ValueToCoord((startsUpAndDownPosition.Y + endsUpAndDownPosition.Y) / 2, true);

            series = new LineCollection()
            {
                MouseInteraction = false,
                Tag = recipe,
                Title =
                {
                    Text = $"ROI {bmr.Roi.StartPosition}-{bmr.Roi.EndPosition}",
                    Color = System.Windows.Media.Colors.Firebrick,
                    HorizontalAlign = AlignmentHorizontal.Center,
                    VerticalAlign = AlignmentVertical.Bottom,
                    Offset = new PointIntXY(chart, annotationXValue3, annotationYValue3),
                    Visible = true,
                    MouseInteraction = false,
                    Font = new WpfFont { Size = 12 },
                    Shadow = new TextShadow { Style = TextShadowStyle.Soft }
                },
                Lines = new[]
                {
                    new SegmentLine(startsUpAndDownPosition.X, startsUpAndDownPosition.Y, endsUpAndDownPosition.X, endsUpAndDownPosition.Y),
                },
                LineStyle = new Arction.Wpf.Charting.LineStyle() { Color = System.Windows.Media.Colors.Firebrick, Width = 15 }
            };

            chart.ViewXY.LineCollections.Add(series);
            LcUltimate.ViewXY.XAxes[0].CoordToValue(series.Title.Offset.X, out titleX, false);
            LcUltimate.ViewXY.YAxes[0].CoordToValue(series.Title.Offset.Y, out titleY, false);
            RecipeAutoPosition[series] = new Point(titleX, titleY);

            // The arrow's title shows the recipe name, followed by the first stored result when
            // one exists.
            var poly2D = Create2DLineElementPoly(chart, startX, startY, endX, endY, recipe, recipeColor);

            if (AreaResults != null && AreaResults.ContainsKey(recipe.Name))
            {
                var title = poly2D.Title;
                title.Text += " = " + Nim(AreaResults[recipe.Name][0]);
            }

            // Only the arrow responds to the mouse. The three labelled segments have mouse
            // interaction turned off.
            poly2D.MouseClick += Poly2d_MouseClick;
            chart.ViewXY.LineCollections.Add(poly2D);
        }

        /// <summary>
        /// Draws the result marker for a visible recipe in the active view. It does nothing when no
        /// results have been supplied.
        /// </summary>
        public void UpdateAreaResults(LightningChartUltimate chart, BatchMeasurementRecipe recipe)
        {
            if (!visibleRecipes.ContainsKey(recipe.Name))
            {
                return;
            }

            if (AreaResults == null)
            {
                return;
            }

            if (Is3D)
            {
                Update3DAreaResults(chart, recipe);
            }
            else
            {
                Update2DAreaResults(chart, recipe);
            }
        }

        /// <summary>
        /// Adds 3D result markers: a translucent plane for edge and fit-plane results, and a yellow
        /// sphere for point results. Each marker carries a gold label that is anchored at its world
        /// position.
        /// </summary>
        public void Update3DAreaResults(LightningChartUltimate chart, BatchMeasurementRecipe recipe)
        {
            switch (recipe)
            {
                case BatchEdgeRecipe ber:
                {
                    // For edges, the plane spans the scanner data extents. These are taken through
                    // ScaleFromFine to match the units that the result value is scaled to.
                    var minX = mmToUnitConverter.ScaleFromFine(point3DMinMaxForScanner.XMin);
                    var maxX = mmToUnitConverter.ScaleFromFine(point3DMinMaxForScanner.XMax);
                    var minY = mmToUnitConverter.ScaleFromFine(point3DMinMaxForScanner.YMin);
                    var maxY = mmToUnitConverter.ScaleFromFine(point3DMinMaxForScanner.YMax);
                    var minZ = mmToUnitConverter.ScaleFromFine(point3DMinMaxForScanner.ZMin);
                    var maxZ = mmToUnitConverter.ScaleFromFine(point3DMinMaxForScanner.ZMax);

                    if (AreaResults.ContainsKey(recipe.Name))
                    {
                        float result = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][0]);

                        // For bottom-to-top and top-to-bottom edges, the edge lies at Z equal to
                        // the result and spans X. For other directions, it lies at X equal to the
                        // result and spans Z. For example, a result of 40 in the first case gives
                        // a plane from minX to maxX at Z = 40.
                        var isHorizontalDirection = ber.EdgeDirection == MeasurementEditViewModel.EdgeDirection.BottomToTop.ToString() || ber.EdgeDirection == MeasurementEditViewModel.EdgeDirection.TopToBottom.ToString();

                        var plane1Min3d = isHorizontalDirection ? minX : result;
                        var plane2Min3d = isHorizontalDirection ? result : minZ;
                        var plane1Max3d = isHorizontalDirection ? maxX : result;
                        var plane2Max3d = isHorizontalDirection ? result : maxZ;

                        var rect3D = new Rectangle3D(LcUltimate.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
                        {
                            Size =
                            {
                                Width = isHorizontalDirection ? plane1Max3d - plane1Min3d : plane2Max3d - plane2Min3d,
                                Height = maxY - minY
                            },
                            Fill = { UseImage = false },
                        };

                        rect3D.Fill.Material.DiffuseColor = Color.FromArgb(125, System.Windows.Media.Colors.Yellow.R, System.Windows.Media.Colors.Yellow.G, System.Windows.Media.Colors.Yellow.B);
                        // Rotating 90 degrees about X stands the rectangle up along the height
                        // axis. For non-horizontal directions, the extra 90 degrees about Y turns
                        // it to face along X.
                        rect3D.Rotation = new PointDoubleXYZ { X = 90, Y = isHorizontalDirection ? 0 : 90, Z = 0 };

                        rect3D.Center = new PointDoubleXYZ { X = (plane1Max3d + plane1Min3d) / 2, Y = (maxY + minY) / 2, Z = (plane2Max3d + plane2Min3d) / 2 };
                        chart.View3D.Rectangles.Add(rect3D);

                        // Converts the centre to world coordinates, because the label's
                        // WorldOffset uses world units and not axis values.
                        float locationX = chart.View3D.XAxisPrimary3D.ValueTo3DWorldCoord(rect3D.Center.X);
                        float locationY = chart.View3D.YAxisPrimary3D.ValueTo3DWorldCoord(rect3D.Center.Y);
                        float locationZ = chart.View3D.ZAxisPrimary3D.ValueTo3DWorldCoord(rect3D.Center.Z);

                        // The label is carried by an almost invisible sphere, 0.01 wide, placed at
                        // the plane centre, so the text appears on the plane.
                        var point3d = new PointLineSeries3D
                        {
                            MouseInteraction = true,
                            Points = new[]
                            {
                                new SeriesPoint3D
                                {
                                    X = rect3D.Center.X, Y = rect3D.Center.Y, Z = rect3D.Center.Z, Color = System.Windows.Media.Colors.Yellow
                                }
                            },
                            Visible = true,
                            PointStyle = new PointStyle3D
                            {
                                Size3D = new SizeFloatXYZ
                                {
                                    Width = .01f, Height = .01f, Depth = .01f
                                },
                                Shape3D = PointShape3D.Sphere,
                                ShapeType = ShapeType.Shape3D
                            },
                            IndividualPointColors = true,
                            LineVisible = false,
                            PointsType = PointsType3D.Points,
                            Title = { Visible = true, Text = recipe.Name + " = {" + Nim(AreaResults[recipe.Name][0]) + "}", Color = System.Windows.Media.Colors.Gold, Font = new Arction.Wpf.Charting.WpfFont { Size = 12 }, WorldOffset = new PointFloatXYZ { X = locationX, Y = locationY, Z = locationZ } }
                        };

                        chart.View3D.PointLineSeries3D.Add(point3d);
                    }

                    break;
                }
                case BatchAveragePointRecipe _:
                {
                    if (AreaResults.ContainsKey(recipe.Name))
                    {
                        // The three results are X, the plan-view Y and the height, so they go into
                        // the chart's X, Z and Y axes in that order. The label lists them as X,
                        // height and plan Y.
                        float a = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][0]);
                        float b = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][1]);
                        float c = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][2]);

                        float locationX = chart.View3D.XAxisPrimary3D.ValueTo3DWorldCoord(a);
                        float locationY = chart.View3D.YAxisPrimary3D.ValueTo3DWorldCoord(c);
                        float locationZ = chart.View3D.ZAxisPrimary3D.ValueTo3DWorldCoord(b);

                        var point3d = new PointLineSeries3D
                        {
                            MouseInteraction = true,
                            Points = new[]
                            {
                                new SeriesPoint3D
                                {
                                    X = a, Y = c, Z = b, Color = System.Windows.Media.Colors.Yellow
                                }
                            },
                            Visible = true,
                            PointStyle = new PointStyle3D
                            {
                                Size3D = new SizeFloatXYZ
                                {
                                    Width = 1, Height = 1, Depth = 1
                                },
                                Shape3D = PointShape3D.Sphere,
                                ShapeType = ShapeType.Shape3D
                            },
                            IndividualPointColors = true,
                            LineVisible = false,
                            PointsType = PointsType3D.Points,
                            Title = { Visible = true, Text = recipe.Name + " = {" + Nim(a) + ", " + Nim(c) + ", " + Nim(b) + "}", Color = System.Windows.Media.Colors.Gold, Font = new Arction.Wpf.Charting.WpfFont { Size = 12 }, WorldOffset = new PointFloatXYZ { X = locationX, Y = locationY, Z = locationZ } }
                        };

                        chart.View3D.PointLineSeries3D.Add(point3d);
                    }

                    break;
                }
                case BatchFitPlaneRecipe bfpr:
                {
                    if (AreaResults.ContainsKey(recipe.Name))
                    {
                        // a, b, c and d are the fit-plane coefficients read from the results. The
                        // plane's height at a point is given by -(d + a * X + b * planY) / c, as
                        // in the planeHeight line below.
                        float a = (float)AreaResults[recipe.Name][0];
                        float b = (float)AreaResults[recipe.Name][1];
                        float c = (float)AreaResults[recipe.Name][2];
                        float d = (float)AreaResults[recipe.Name][3];

                        // The rectangle's rotations come from the unit normal (a, b, c). The X
                        // rotation is atan2(-b, c) and the Y rotation is asin(a), both in degrees.
                        // For example, a normal of (0, 0, 1) gives 0 and 0, which is a flat
                        // rectangle.
                        double normalLength = Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2) + Math.Pow(c, 2));
                        double axisLength = Math.Sqrt(Math.Pow(d / a, 2) + Math.Pow(0.5 * d / b, 2) + Math.Pow(0.5 * d / c, 2));
                        double crossLength = Math.Sqrt(Math.Pow(0.5 * d * b / c - 0.5 * d * c / b, 2) + Math.Pow(-d * c / a - 0.5 * d * a / c, 2) + Math.Pow(d * b / a + 0.5 * d * a / b, 2));

                        double planeRotationX = Math.Atan2(-b / normalLength, c / normalLength) * 180 / Math.PI;
                        double planeRotationY = Math.Asin(a / normalLength) * 180 / Math.PI;
                        double planeRotationZ = Math.Atan2(-(0.5 * d * b / c - 0.5 * d * c / b) / crossLength, d / a * axisLength) * 180 / Math.PI;

                        // The centre is the middle of the recipe area. Its height comes from the
                        // plane equation in unscaled units and is then converted to coarse. For
                        // example, with a = 0.1, b = 0, c = 1, d = -5 and a centre X of 10, the
                        // height is -(-5 + 1) / 1 = 4.
                        double centerX = mmToUnitConverter.ScaleToCoarse((bfpr.RectArea.Right + bfpr.RectArea.Left) / 2);
                        double centerZ = mmToUnitConverter.ScaleToCoarse((bfpr.RectArea.Top + bfpr.RectArea.Bottom) / 2);
                        double planeHeight = -(d + a * mmToUnitConverter.ScaleFromCoarse(centerX) + b * mmToUnitConverter.ScaleFromCoarse(centerZ)) / c;
                        double centerY = mmToUnitConverter.ScaleToCoarse(planeHeight);

                        var rect3D = new Rectangle3D(LcUltimate.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
                        {
                            Size =
                            {
                                Width = mmToUnitConverter.ScaleToCoarse(Math.Abs(bfpr.RectArea.Right - bfpr.RectArea.Left)),
                                Height = mmToUnitConverter.ScaleToCoarse(Math.Abs(bfpr.RectArea.Top - bfpr.RectArea.Bottom))
                            },
                            Fill = { UseImage = false },
                        };

                        rect3D.Fill.Material.DiffuseColor = Color.FromArgb(125, System.Windows.Media.Colors.Yellow.R, System.Windows.Media.Colors.Yellow.G, System.Windows.Media.Colors.Yellow.B);
                        rect3D.Rotation = new PointDoubleXYZ { X = planeRotationX, Y = planeRotationY, Z = planeRotationZ };
                        rect3D.Center = new PointDoubleXYZ { X = centerX, Y = centerY, Z = centerZ };
                        chart.View3D.Rectangles.Add(rect3D);

                        float locationX = chart.View3D.XAxisPrimary3D.ValueTo3DWorldCoord(rect3D.Center.X);
                        float locationY = chart.View3D.YAxisPrimary3D.ValueTo3DWorldCoord(rect3D.Center.Y);
                        float locationZ = chart.View3D.ZAxisPrimary3D.ValueTo3DWorldCoord(rect3D.Center.Z);

                        var point3d = new PointLineSeries3D
                        {
                            MouseInteraction = true,
                            Points = new[]
                            {
                                new SeriesPoint3D
                                {
                                    X = rect3D.Center.X, Y = rect3D.Center.Y, Z = rect3D.Center.Z, Color = System.Windows.Media.Colors.Yellow
                                }
                            },
                            Visible = true,
                            PointStyle = new PointStyle3D
                            {
                                Size3D = new SizeFloatXYZ
                                {
                                    Width = .01f, Height = .01f, Depth = .01f
                                },
                                Shape3D = PointShape3D.Sphere,
                                ShapeType = ShapeType.Shape3D
                            },
                            IndividualPointColors = true,
                            LineVisible = false,
                            PointsType = PointsType3D.Points,
                            Title = { Visible = true, Text = recipe.Name + " = {" + Nim(a) + ", " + Nim(b) + ", " + Nim(c) + ", " + Nim(d) + "}", Color = System.Windows.Media.Colors.Gold, Font = new Arction.Wpf.Charting.WpfFont { Size = 12 }, WorldOffset = new PointFloatXYZ { X = locationX, Y = locationY, Z = locationZ } }
                        };

                        chart.View3D.PointLineSeries3D.Add(point3d);
                    }

                    break;
                }
                default:
                {
                    // Any other recipe is marked only when its name contains "_Avg" and results
                    // exist under the matching "_Semi_K" and "_Mirror_K" names. The sphere's
                    // position is read from the recipe's own "_Avg" result list.
                    if (!recipe.Name.Contains("_Avg"))
                    {
                        break;
                    }

                    var recipeSemi = recipe.Name.Replace("_Avg", "_Semi_K");
                    var recipeMirror = recipe.Name.Replace("_Avg", "_Mirror_K");

                    if (AreaResults.ContainsKey(recipeSemi) && AreaResults.ContainsKey(recipeMirror))
                    {
                        float resultX = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][0]);
                        float resultY = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][1]);
                        float resultZ = (float)mmToUnitConverter.ScaleToCoarse(AreaResults[recipe.Name][2]);

                        var point3d = new PointLineSeries3D
                        {
                            MouseInteraction = true,
                            Points = new[]
                            {
                                new SeriesPoint3D
                                {
                                    X = resultX, Y = resultZ, Z = resultY, Color = System.Windows.Media.Colors.Yellow
                                }
                            },
                            Visible = true,
                            PointStyle = new PointStyle3D
                            {
                                Size3D = new SizeFloatXYZ
                                {
                                    Width = 1, Height = 1, Depth = 1
                                },
                                Shape3D = PointShape3D.Sphere,
                                ShapeType = ShapeType.Shape3D
                            },
                            IndividualPointColors = true,
                            LineVisible = false,
                            PointsType = PointsType3D.Points
                        };

                        chart.View3D.PointLineSeries3D.Add(point3d);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Adds 2D result markers: a dotted gold line for edges and a yellow star for point,
        /// template and "_Avg" results. Each marker has a gold title placed in pixels 100 to the
        /// left of its point. UpdateFreeformPointLineSeries rebuilds these markers after every zoom
        /// or pan, because the pixel offsets only hold for the axis range in use when they were
        /// made.
        /// </summary>
        public void Update2DAreaResults(LightningChartUltimate chart, BatchMeasurementRecipe recipe)
        {
            switch (recipe)
            {
                case BatchEdgeRecipe ber:
                {
                    // In 2D, the line spans the combined data-and-overlay extents, where Z is the
                    // vertical axis of the plan view.
                    var minX = mmToUnitConverter.ScaleFromFine(point3DMinMax.XMin);
                    var maxX = mmToUnitConverter.ScaleFromFine(point3DMinMax.XMax);
                    var minZ = mmToUnitConverter.ScaleFromFine(point3DMinMax.ZMin);
                    var maxZ = mmToUnitConverter.ScaleFromFine(point3DMinMax.ZMax);

                    if (AreaResults.ContainsKey(recipe.Name))
                    {
                        var isHorizontalDirection =
                            ber.EdgeDirection == MeasurementEditViewModel.EdgeDirection.BottomToTop.ToString() ||
                            ber.EdgeDirection == MeasurementEditViewModel.EdgeDirection.TopToBottom.ToString();

                        // For bottom-to-top and top-to-bottom edges, the line is horizontal at Y
                        // equal to the result and runs from minX to maxX. For other directions, it
                        // is vertical at X equal to the result and runs from minZ to maxZ.
                        double x1Pos = isHorizontalDirection ? minX : AreaResults[recipe.Name][0];
                        double y1Pos = isHorizontalDirection ? AreaResults[recipe.Name][0] : minZ;
                        double x2Pos = isHorizontalDirection ? maxX : AreaResults[recipe.Name][0];
                        double y2Pos = isHorizontalDirection ? AreaResults[recipe.Name][0] : maxZ;

                        var annotationXValue = (int)chart.ViewXY.XAxes[0].ValueToCoord((x1Pos + x2Pos) / 2, true) - 100;
                        var annotationYValue = (int)chart.ViewXY.YAxes[0].ValueToCoord((y1Pos + y2Pos) / 2, true);

                        var series = new FreeformPointLineSeries
                        {
                            Title =
                            {
                                Visible = true,
                                Text = recipe.Name + " = " + Nim(AreaResults[recipe.Name][0]),
                                Color = System.Windows.Media.Colors.Gold,
                                Font = new Arction.Wpf.Charting.WpfFont { Size = 12 },
                                HorizontalAlign = AlignmentHorizontal.Center,
                                VerticalAlign = AlignmentVertical.Bottom,
                                Offset = new PointIntXY(chart, annotationXValue, annotationYValue),
                            },
                            MouseInteraction = true,
                            Points = new SeriesPoint[]
                            {
                                new SeriesPoint
                                {
                                    X = x1Pos,
                                    Y = y1Pos
                                },
                                new SeriesPoint
                                {
                                    X = x2Pos,
                                    Y = y2Pos
                                }
                            },
                            PointsVisible = false,
                            LineVisible = true,
                            LineStyle = new Arction.Wpf.Charting.LineStyle { Color = System.Windows.Media.Colors.Gold, Pattern = LinePattern.Dot, Width = 5 }
                        };

                        chart.ViewXY.FreeformPointLineSeries.Add(series);
                    }

                    break;
                }
                case BatchAveragePointRecipe _:
                {
                    if (!AreaResults.ContainsKey(recipe.Name))
                    {
                        break;
                    }

                    // The star is placed at the first two results. The title lists all three.
                    double x = AreaResults[recipe.Name][0];
                    double y1 = AreaResults[recipe.Name][1];
                    double y2 = AreaResults[recipe.Name][2];

                    var annotationXValue = (int)(chart.ViewXY.XAxes[0].ValueToCoord(x, true)) - 100;
                    var annotationYValue = (int)(chart.ViewXY.YAxes[0].ValueToCoord(y1, true));

                    var series = new FreeformPointLineSeries
                    {
                        PointStyle = new PointShapeStyle { Height = 15, Width = 15, Shape = Shape.Star, Color1 = System.Windows.Media.Colors.Yellow },
                        Title =
                        {
                            Visible = true,
                            Text = recipe.Name + " = {" + Nim(AreaResults[recipe.Name][0]) + ", " + Nim(y1) + ", " + Nim(y2) + "}",
                            Color = System.Windows.Media.Colors.Gold,
                            Font = new Arction.Wpf.Charting.WpfFont { Size = 12 },
                            HorizontalAlign = AlignmentHorizontal.Center,
                            VerticalAlign = AlignmentVertical.Bottom,
                            Offset = new PointIntXY(chart, annotationXValue, annotationYValue)
                        },
                        MouseInteraction = true,
                        Points = new[]
                        {
                            new SeriesPoint
                            {
                                X = x, Y = y1, PointColor = System.Windows.Media.Colors.Yellow
                            }
                        },
                        PointsVisible = true
                    };

                    chart.ViewXY.FreeformPointLineSeries.Add(series);

                    break;
                }
                case BatchTemplateMatchRecipe _:
                {
                    // Names shorter than 8 characters are skipped. The marker is looked up under
                    // the name with "_Avg" replaced by "_Centroid", so "Part_Avg" reads the
                    // results of "Part_Centroid".
                    if (recipe.Name.Length < 8)
                    {
                        break;
                    }

                    var recipeShortened = recipe.Name.Replace("_Avg", "_Centroid");

                    if (AreaResults.ContainsKey(recipeShortened))
                    {
                        double x1Position = AreaResults[recipeShortened][0];
                        double y1Position = AreaResults[recipeShortened][1];

                        var annotationXValue = (int)(chart.ViewXY.XAxes[0].ValueToCoord(x1Position, true)) - 100;
                        var annotationYValue = (int)(chart.ViewXY.YAxes[0].ValueToCoord(y1Position, true));

                        var series = new FreeformPointLineSeries
                        {
                            Title =
                            {
                                Visible = true,
                                Text = recipe.Name + " = {" + Nim(x1Position) + ", " + Nim(y1Position) + "}",
                                Color = System.Windows.Media.Colors.Gold,
                                Font = new Arction.Wpf.Charting.WpfFont { Size = 12 },
                                HorizontalAlign = AlignmentHorizontal.Center,
                                VerticalAlign = AlignmentVertical.Bottom,
                                Offset = new PointIntXY(chart, annotationXValue, annotationYValue)
                            },
                            MouseInteraction = true,
                            Points = new[]
                            {
                                new SeriesPoint
                                {
                                    X = x1Position, Y = y1Position, PointColor = System.Windows.Media.Colors.Yellow
                                }
                            },
                            PointStyle = new PointShapeStyle { Height = 15, Width = 15, Shape = Shape.Star, Color1 = System.Windows.Media.Colors.Yellow },
                            PointsVisible = true
                        };

                        chart.ViewXY.FreeformPointLineSeries.Add(series);
                    }

                    break;
                }
                default:
                {
                    // The star is placed at the first two values of the recipe's own "_Avg"
                    // results. The title shows the first "_Semi_K" value and the second
                    // "_Mirror_K" value.
                    if (!recipe.Name.Contains("_Avg"))
                    {
                        break;
                    }

                    var recipeSemi = recipe.Name.Replace("_Avg", "_Semi_K");
                    var recipeMirror = recipe.Name.Replace("_Avg", "_Mirror_K");

                    if (AreaResults.ContainsKey(recipeSemi) && AreaResults.ContainsKey(recipeMirror))
                    {
                        double x2Position = AreaResults[recipe.Name][0];
                        double y2Position = AreaResults[recipe.Name][1];

                        var annotationXValue = (int)(chart.ViewXY.XAxes[0].ValueToCoord(x2Position, true)) - 100;
                        var annotationYValue = (int)(chart.ViewXY.YAxes[0].ValueToCoord(y2Position, true));

                        var series = new FreeformPointLineSeries
                        {
                            Title =
                            {
                                Visible = true,
                                Text = recipe.Name + " = {" + Nim(AreaResults[recipeSemi][0]) + ", " + Nim(AreaResults[recipeMirror][1]) + "}",
                                Color = System.Windows.Media.Colors.Gold,
                                Font = new Arction.Wpf.Charting.WpfFont { Size = 12 },
                                HorizontalAlign = AlignmentHorizontal.Center,
                                VerticalAlign = AlignmentVertical.Bottom,
                                Offset = new PointIntXY(chart, annotationXValue, annotationYValue)
                            },
                            MouseInteraction = true,
                            Points = new[]
                            {
                                new SeriesPoint
                                {
                                    X = x2Position, Y = y2Position, PointColor = System.Windows.Media.Colors.Yellow
                                }
                            },
                            PointStyle = new PointShapeStyle { Height = 15, Width = 15, Shape = Shape.Star, Color1 = System.Windows.Media.Colors.Yellow },
                            PointsVisible = true
                        };

                        chart.ViewXY.FreeformPointLineSeries.Add(series);
                    }
                    break;
                }
            }
        }
        #endregion
        #region Recipe Editor UI Actions
        /// <summary>
        /// Stores the results and replaces Recipes and visibleRecipes with copies of the recipe's
        /// batch measurements. A null recipe leaves both tables empty. Only the listed types whose
        /// output is a CSVOut are copied, and each copy is visible at once.
        /// </summary>
        public void CopyMeasurementRecipes(Recipe recipe, Dictionary<string, List<double>> areaResults)
        {
            AreaResults = areaResults;

            Recipes.Clear();
            visibleRecipes.Clear();

            if (recipe == null)
            {
                return;
            }

            foreach (var measurement in recipe.BatchParameters.BatchMeasurements)
            {
                BatchMeasurementRecipe newRecipe = null;
                Out newOut = null;

                // The first matching case decides which fields are copied. Nested objects such as
                // RectArea, Roi and BatchProfile are rebuilt, so the copies share none of them
                // with the source.
                switch (measurement.Key)
                {
                    case BatchEdgeRecipe ber:
                        newRecipe = new BatchEdgeRecipe
                        {
                            Input = ber.Input,
                            CorrectionX = ber.CorrectionX,
                            CorrectionY = ber.CorrectionY,
                            EdgeDirection = ber.EdgeDirection,
                            Name = ber.Name,
                            RectArea = new RectArea
                            {
                                Left = ber.RectArea.Left,
                                Right = ber.RectArea.Right,
                                Top = ber.RectArea.Top,
                                Bottom = ber.RectArea.Bottom,
                                PixelUnit = ber.RectArea.PixelUnit
                            }
                        };
                        break;
                    case BatchKneepointRecipe bkpr:
                        newRecipe = new BatchKneepointRecipe
                        {
                            Input = bkpr.Input,
                            CorrectionX = bkpr.CorrectionX,
                            CorrectionY = bkpr.CorrectionY,
                            Name = bkpr.Name,
                            LineDistanceThreshold = bkpr.LineDistanceThreshold,
                            MinIntensity = bkpr.MinIntensity,
                            Dir = bkpr.Dir,
                            ReferenceTarget = new Roi
                            {
                                StartPosition = bkpr.ReferenceTarget.StartPosition,
                                StartPosition2 = bkpr.ReferenceTarget.StartPosition2,
                                EndPosition = bkpr.ReferenceTarget.EndPosition,
                                EndPosition2 = bkpr.ReferenceTarget.EndPosition2,
                                MinPoints = bkpr.ReferenceTarget.MinPoints,
                                StatisticsType = bkpr.ReferenceTarget.StatisticsType
                            },
                            Roi = new Roi
                            {
                                StartPosition = bkpr.Roi.StartPosition,
                                StartPosition2 = bkpr.Roi.StartPosition2,
                                EndPosition = bkpr.Roi.EndPosition,
                                EndPosition2 = bkpr.Roi.EndPosition2,
                                MinPoints = bkpr.Roi.MinPoints,
                                StatisticsType = bkpr.Roi.StatisticsType
                            },
                            BatchProfile = new BatchProfile
                            {
                                StartX = bkpr.BatchProfile.StartX,
                                StartY = bkpr.BatchProfile.StartY,
                                EndX = bkpr.BatchProfile.EndX,
                                EndY = bkpr.BatchProfile.EndY,
                                Width = bkpr.BatchProfile.Width
                            }
                        };
                        break;
                    case BatchAveragePointRecipe bapr:
                        // A trailing "_Centroid" (9 characters) is cut from average-point names.
                        // For example, "P1_Centroid" becomes "P1".
                        newRecipe = new BatchAveragePointRecipe
                        {
                            Input = bapr.Input,
                            CorrectionX = bapr.CorrectionX,
                            CorrectionY = bapr.CorrectionY,
                            Name = bapr.Name.EndsWith("_Centroid") ? bapr.Name.Substring(0, bapr.Name.Length - 9) : bapr.Name,
                            RectArea = new RectArea
                            {
                                Left = bapr.RectArea.Left,
                                Right = bapr.RectArea.Right,
                                Top = bapr.RectArea.Top,
                                Bottom = bapr.RectArea.Bottom,
                                PixelUnit = bapr.RectArea.PixelUnit
                            },
                        };
                        break;
                    case BatchFitPlaneRecipe bfpr:
                        // A trailing "Average" (7 characters) is cut from fit-plane names, and
                        // "_Centroid" is cut from each point reference, so the references match
                        // the renamed average-point copies.
                        var baseName = bfpr.Name.EndsWith("Average") ? bfpr.Name.Substring(0, bfpr.Name.Length - 7) : bfpr.Name;

                        var points = new List<string>();
                        foreach (var item in bfpr.Points)
                        {
                            points.Add(item.EndsWith("_Centroid") ? item.Substring(0, item.Length - 9) : item);
                        }

                        newRecipe = new BatchFitPlaneRecipe
                        {
                            Input = bfpr.Input,
                            CorrectionX = bfpr.CorrectionX,
                            CorrectionY = bfpr.CorrectionY,
                            Name = baseName,
                            Points = points,
                            RectArea = new RectArea
                            {
                                Left = bfpr.RectArea.Left,
                                Right = bfpr.RectArea.Right,
                                Top = bfpr.RectArea.Top,
                                Bottom = bfpr.RectArea.Bottom,
                                PixelUnit = bfpr.RectArea.PixelUnit
                            }
                        };
                        break;
                    case BatchTemplateMatchRecipe btmr:
                        newRecipe = new BatchTemplateMatchRecipe
                        {
                            Input = btmr.Input,
                            CorrectionX = btmr.CorrectionX,
                            CorrectionY = btmr.CorrectionY,
                            Name = btmr.Name,
                            RectArea = new RectArea
                            {
                                Left = btmr.RectArea.Left,
                                Right = btmr.RectArea.Right,
                                Top = btmr.RectArea.Top,
                                Bottom = btmr.RectArea.Bottom,
                                PixelUnit = btmr.RectArea.PixelUnit
                            },
                            TemplateFile = btmr.TemplateFile
                        };
                        break;
                }

                if (measurement.Value is CSVOut csvOut)
                {
                    newOut = new CSVOut
                    {
                        Level =  csvOut.Level,
                        Name = csvOut.Name
                    };
                }

                // Dictionary.Add throws when two copies share a key, and AddVisibleRecipe throws
                // when two copies share a name.
                if (newRecipe != null && newOut != null)
                {
                    Recipes.Add(newRecipe, newOut);
                    AddVisibleRecipe(newRecipe);
                }
            }
        }

        /// <summary>
        /// Compares exact runtime types, so subclasses of the requested type are not returned.
        /// </summary>
        public List<BatchMeasurementRecipe> FindRecipesOfType(Type type)
        {
            return Recipes.Keys.Where(e => e.GetType() == type).ToList();
        }

        /// <summary>
        /// Returns the mouse position as chart values
        /// </summary>
        /// <param name="e">The mouse position</param>
        /// <param name="xValue">The position in X</param>
        /// <param name="yValue">The position in Y</param>
        public void GetMouseCoordinates(MouseEventArgs e, out double xValue, out double yValue)
        {
            // In 3D, it returns the X and Z of the centre of the last polygon hovered over,
            // ignoring the event's position. In 2D, it converts the cursor's pixel position to
            // axis values.
            var current = LcUltimate.ActiveView;
            if (current == ActiveView.View3D)
            {
                xValue = point3DCopy.X;
                yValue = point3DCopy.Z;
                return;
            }

            var position = e.GetPosition(LcUltimate);
            GetCoordinatesFromPosition((int)position.X, (int)position.Y, out xValue, out yValue);
        }

        public void GetCoordinatesFromPosition(int x, int y, out double xValue, out double yValue)
        {
            LcUltimate.ViewXY.XAxes[0].CoordToValue(x, out xValue, false);
            LcUltimate.ViewXY.YAxes[0].CoordToValue(y, out yValue);
        }

        /// <summary>
        /// Toggles between the views. Show3DView and Show2DView also rescale both extent records,
        /// which keeps them in the units of the active view.
        /// </summary>
        public void ChangeGraphMode()
        {
            if (LcUltimate.ActiveView == ActiveView.View3D)
            {
                Show2DView();
            }
            else
            {
                Show3DView();
            }
        }

        /// <summary>
        /// Zeroes the rotations and the X and Y view points, and sets the Z view point to ZMin -
        /// ZMax, which is minus the span. For example, with ZMin 0 and ZMax 50, viewPointZ becomes
        /// -50, which puts the camera target at -25. It then fits the zoom and returns viewPointZ.
        /// </summary>
        public double ResetZoom()
        {
            rotationX = rotationY = rotationZ = viewPointX = viewPointY = 0;
            viewPointZ = point3DMinMax.ZMin - point3DMinMax.ZMax;
            viewDistace = 10;

            UpdateViewPoint(viewPointX, viewPointY, viewPointZ);

            LcUltimate.BeginUpdate();
            ZoomToFit();
            LcUltimate.EndUpdate();

            return viewPointZ;
        }
        #endregion
        #region 3D Toolbar Actions
        /// <summary>
        /// Copies the live preview cloud into the chart, thinned to at most physicalMem points. It
        /// also loads the bitmap when the file exists. It returns false when the preview has no
        /// points; in that case, when the count is nonzero but the copy is empty, the data has
        /// already been cleared.
        /// </summary>
        public bool UploadScannerMeasurement(string bmpFile)
        {
            if (AppServices.Scan.PreviewView.PreviewPointCloud.PointsAdded == 0)
            {
                return false;
            }

            LcUltimate.BeginUpdate();

            DeleteData();

            var points = AppServices.Scan.PreviewView.PreviewPointCloud.CopySeries();
            if (points.Length == 0)
            {
                LcUltimate.EndUpdate();
                return false;
            }
            // For example, 250 points with a cap of 100 give an array of 100 and div 3. Points 0,
            // 3, ..., 249 fill slots 0 to 83, and the remaining slots keep their default values.
            var series = new SeriesPointCompactColored3D[points.Length < physicalMem ? points.Length : physicalMem];

            var div = points.Length / physicalMem + 1;
            for (int i = 0; i < points.Length; i++)
            {
                if (i % div <= 0)
                {
                    var index = i / div;
                    // The preview's Z goes into the chart's X and its X into the chart's Z, and
                    // all three are taken through ScaleFromFine.
                    series[index].X = (float)mmToUnitConverter.ScaleFromFine(points[i].Z);
                    series[index].Y = (float)mmToUnitConverter.ScaleFromFine(points[i].Y);
                    series[index].Z = (float)mmToUnitConverter.ScaleFromFine(points[i].X);
                    series[index].Color = points[i].Color;
                }
            }

            // The bitmap is loaded before Set3DSeries, so HasBitmap is already true and the new 2D
            // series is kept out of the chart behind the image.
            if (bmpFile.Length > 0 && File.Exists(bmpFile))
            {
                LoadBitmap(bmpFile);
            }

            Set3DSeries(series);

            DisplaySpecificationSpan(true);
            ZoomToFit();

            LcUltimate.EndUpdate();

            return true;
        }

        /// <summary>
        /// Applies camera angles and distance in 3D unless a drag is in progress. Passing false
        /// skips the method's own BeginUpdate/EndUpdate pair, for callers such as ZoomToFit that
        /// already hold one.
        /// </summary>
        public void UpdateRotation(double pitch, double yaw, double roll, double distance, bool update = true)
        {
            if (!Is3D)
            {
                return;
            }

            if (panning)
            {
                return;
            }

            if (!update)
            {
                rotationX = pitch;
                rotationY = yaw;
                rotationZ = roll;
                LcUltimate.View3D.Camera.SetEulerAngles(rotationX, rotationY, rotationZ);
                viewDistace = distance;
                LcUltimate.View3D.Camera.ViewDistance = distance;
                return;
            }

            LcUltimate.BeginUpdate();

            rotationX = pitch;
            rotationY = yaw;
            rotationZ = roll;
            LcUltimate.View3D.Camera.SetEulerAngles(rotationX, rotationY, rotationZ);
            viewDistace = distance;
            LcUltimate.View3D.Camera.ViewDistance = distance;

            LcUltimate.EndUpdate();
        }

        /// <summary>
        /// Stores the view point as percentages and moves the camera target. Each percentage is
        /// applied to the largest absolute extent on its axis, so 50 with extents -20..80 places
        /// the target at 40.
        /// </summary>
        public void UpdateViewPoint(double viewPointX, double viewPointY, double viewPointZ)
        {
            if (!Is3D)
            {
                return;
            }

            if (panning)
            {
                return;
            }

            LcUltimate.BeginUpdate();

            this.viewPointX = viewPointX;
            this.viewPointY = viewPointY;
            this.viewPointZ = viewPointZ;
            LcUltimate.View3D.Camera.Target.SetValues(ViewPointInMillimeter(this.viewPointX, point3DMinMax.XMin, point3DMinMax.XMax),
                                                      ViewPointInMillimeter(this.viewPointY, point3DMinMax.YMin, point3DMinMax.YMax),
                                                      ViewPointInMillimeter(this.viewPointZ, point3DMinMax.ZMin, point3DMinMax.ZMax));

            LcUltimate.EndUpdate();
        }

        /// <summary>
        /// Shows or hides the recipe whose name matches tool. When the name is already visible,
        /// showing it returns at once and the other recipes are not checked.
        /// </summary>
        public void ToolVisibilityChanged(string tool, bool visible)
        {
            foreach (var m in Recipes)
            {
                if (m.Key.Name != tool)
                {
                    continue;
                }

                if (visible)
                {
                    if (visibleRecipes.ContainsKey(tool))
                    {
                        return;
                    }

                    AddVisibleRecipe(m.Key);
                }
                else
                {
                    RemoveVisibleRecipe(m.Key.Name);
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws for a name that is already visible. ToolVisibilityChanged checks
        /// for this first, but CopyMeasurementRecipes does not.
        /// </summary>
        public void AddVisibleRecipe(BatchMeasurementRecipe recipe)
        {
            visibleRecipes.Add(recipe.Name, recipe);
        }

        public void RemoveVisibleRecipe(string name)
        {
            visibleRecipes.Remove(name);
        }
        #endregion

        /// <summary>
        /// Returns the X-axis span covered by 2 pixels. For example, a range of 1000 over 500
        /// pixels gives 4. A span above 1e6 returns 0.
        /// </summary>
        public double GetBorderWidth()
        {
            elementWidth = LcUltimate.ViewXY.XAxes[0].Maximum - LcUltimate.ViewXY.XAxes[0].Minimum;

            if (elementWidth > 1e6)
            {
                return 0;
            }

            LcUltimate.ViewXY.XAxes[0].CoordToValue(2, out double valuePoint1, false, false);
            LcUltimate.ViewXY.XAxes[0].CoordToValue(0, out double valuePoint2, false, false);

            return Math.Abs(valuePoint2 - valuePoint1);
        }

        /// <summary>
        /// Stores the size and applies it only to the first point series of the active view, then
        /// forces a repaint. Series added later take the stored size from Add2DSeries and
        /// Add3DSeries.
        /// </summary>
        public int PixelSize
        {
            get => pixelSize;
            set
            {
                pixelSize = value;

                if (Is3D)
                {
                    if (LcUltimate.View3D.PointLineSeries3D.Count <= 0)
                    {
                        return;
                    }

                    LcUltimate.View3D.PointLineSeries3D[0].PointStyle.Shape2D.Height = pixelSize;
                    LcUltimate.View3D.PointLineSeries3D[0].PointStyle.Shape2D.Width = pixelSize;
                }
                else
                {
                    if (LcUltimate.ViewXY.FreeformPointLineSeries.Count <= 0)
                    {
                        return;
                    }

                    LcUltimate.ViewXY.FreeformPointLineSeries[0].PointStyle.Height = pixelSize;
                    LcUltimate.ViewXY.FreeformPointLineSeries[0].PointStyle.Width = pixelSize;
                }

                LcUltimate.FullRepaint();
            }
        }

        /// <summary>
        /// In 2D, zoom mode gives both buttons rectangle zoom, a right-to-left drag zooms out and
        /// the wheel zooms. Otherwise the left button pans and the other inputs are off. In 3D,
        /// only wheel zoom is switched.
        /// </summary>
        public bool ZoomMode
        {
            get => zoomMode;
            set
            {
                zoomMode = value;
                if (!Is3D)
                {
                    var area = LcUltimate.ViewXY.ZoomPanOptions;

                    if (zoomMode)
                    {
                        area.LeftMouseButtonAction = MouseButtonAction.Zoom;
                        area.RightMouseButtonAction = MouseButtonAction.Zoom;
                        area.RightToLeftZoomAction = RightToLeftZoomActionXY.ZoomOut;
                        area.MouseWheelZooming = MouseWheelZooming.HorizontalAndVertical;
                    }
                    else
                    {
                        area.LeftMouseButtonAction = MouseButtonAction.Pan;
                        area.RightMouseButtonAction = MouseButtonAction.None;
                        area.RightToLeftZoomAction = RightToLeftZoomActionXY.None;
                        area.MouseWheelZooming = MouseWheelZooming.Off;
                    }
                }
                else
                {
                    LcUltimate.View3D.ZoomPanOptions.MouseWheelZoomEnabled = zoomMode;
                }
            }
        }
        #region Event Handlers
        /// <summary>
        /// Zoom and pan both rebuild the 2D result markers, because their title offsets are fixed
        /// in pixels.
        /// </summary>
        void View2d_Zoomed(object sender, ZoomedXYEventArgs e)
        {
            elementWidth = LcUltimate.ViewXY.XAxes[0].Maximum - LcUltimate.ViewXY.XAxes[0].Minimum;
            UpdateFreeformPointLineSeries();
        }

        void View2d_Panned(object sender, PannedXYEventArgs e)
        {
            elementWidth = LcUltimate.ViewXY.XAxes[0].Maximum - LcUltimate.ViewXY.XAxes[0].Minimum;
            UpdateFreeformPointLineSeries();
        }

        /// <summary>
        /// Moves each tracked line-collection title to the pixel position of its stored axis value.
        /// Collections that are not in RecipeAutoPosition are left alone.
        /// </summary>
        private void AxisXView_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            foreach (var series in LcUltimate.ViewXY.LineCollections)
            {
                if (!RecipeAutoPosition.ContainsKey(series))
                {
                    continue;
                }

                series.Title.Offset.X = (int)LcUltimate.ViewXY.XAxes[0].ValueToCoord(RecipeAutoPosition[series].X);
            }
        }

        private void AxisYView_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            foreach (var series in LcUltimate.ViewXY.LineCollections)
            {
                if (!RecipeAutoPosition.ContainsKey(series))
                {
                    continue;
                }

                series.Title.Offset.Y = (int)LcUltimate.ViewXY.YAxes[0].ValueToCoord(RecipeAutoPosition[series].Y);
            }
        }

        /// <summary>
        /// Recovers the recipe from the tag of the clicked 3D polygon or 2D polygon series, chosen
        /// by the active view, stores it and raises PolygonClickedEvent.
        /// </summary>
        private void Poly3D_MouseClick(object sender, MouseEventArgs e)
        {
            switch (LcUltimate.ActiveView)
            {
                case ActiveView.View3D:
                    var poly3D = (Polygon3D)sender;
                    LastActiveRecipe = (BatchMeasurementRecipe)poly3D.Tag;
                    break;
                default:
                    var poly = (PolygonSeries)sender;
                    LastActiveRecipe = (BatchMeasurementRecipe)poly.Tag;
                    break;
            }
            PolygonClickedEvent?.Invoke();
        }

        /// <summary>
        /// Used for the profile arrow line collection, whose tag is set to the recipe in
        /// Create2DLineElementPoly.
        /// </summary>
        private void Poly2d_MouseClick(object sender, MouseEventArgs e)
        {
            var line = (LineCollection)sender;
            LastActiveRecipe = (BatchMeasurementRecipe)line.Tag;
            PolygonClickedEvent?.Invoke();
        }

        /// <summary>
        /// Every chart message is written to the trace. Only severities whose numeric value is
        /// above 30 also go to the error log.
        /// </summary>
        private void Chart_ChartMessage(ChartMessageInfo messageInfo)
        {
            var entry = StringTableLoader.GetString(56807) + messageInfo.MessageSeverity + StringTableLoader.GetString(56716) + messageInfo.Description + StringTableLoader.GetString(56716) + messageInfo.Details;
            Trace.WriteLine(entry);
            if ((int)messageInfo.MessageSeverity > 30)
            {
                Logger.Error(entry);
            }
        }

        /// <summary>
        /// Runs once. The first render marks settings as loaded, which unblocks the methods that
        /// were waiting for it, and then draws the recipes and computes the extents from the
        /// points.
        /// </summary>
        private void Chart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            if (UserSettingHasBeenLoaded)
            {
                return;
            }

            UserSettingHasBeenLoaded = true;

            UpdateElements(LcUltimate, activeRecipe);
            DisplaySpecificationSpan(true);
        }

        /// <summary>
        /// Trims the 3D result markers left from the last pass, redraws all elements and, on the
        /// first resize after loading, fits the zoom and records the axis span.
        /// </summary>
        private void LcUltimate_SizeChanged(object sender, EventArgs e)
        {
            while (LcUltimate.View3D.PointLineSeries3D.Count > series3DList.Count)
            {
                LcUltimate.View3D.PointLineSeries3D.RemoveAt(LcUltimate.View3D.PointLineSeries3D.Count - 1);
            }

            UpdateElements(LcUltimate, activeRecipe);

            if (!UserSettingHasBeenLoaded || SizeChangeLoadDataComplete)
            {
                return;
            }

            ZoomToFit();

            elementWidth = LcUltimate.ViewXY.XAxes[0].Maximum - LcUltimate.ViewXY.XAxes[0].Minimum;
            SizeChangeLoadDataComplete = true;
        }

        /// <summary>
        /// Mirrors user camera moves into the rotation and view point fields and reports them, with
        /// the target given as a percentage of each axis extent. It is ignored while the 2D view is
        /// active.
        /// </summary>
        private void View3d_CameraViewChanged(Camera3D camera, View3D view3D, LightningChartUltimate chartUltimate)
        {
            if (!Is3D)
            {
                return;
            }

            rotationX = camera.RotationX;
            rotationY = camera.RotationY;
            rotationZ = camera.RotationZ;
            viewDistace = camera.ViewDistance;
            viewPointX = ViewPointInPercent(camera.Target.X, point3DMinMax.XMin, point3DMinMax.XMax);
            viewPointY = ViewPointInPercent(camera.Target.Y, point3DMinMax.YMin, point3DMinMax.YMax);
            viewPointZ = ViewPointInPercent(camera.Target.Z, point3DMinMax.ZMin, point3DMinMax.ZMax);

            RotationUpdatedEvent?.Invoke(rotationX, rotationY, rotationZ, viewDistace, viewPointX, viewPointY, viewPointZ);
        }
        #endregion
        #region Private Members
        /// <summary>
        /// False for zero and for int.MinValue, the value Reset leaves in the maximums. For
        /// example, a never-updated XMax of -2147483648 gives false, so ZoomToFit leaves that axis
        /// alone.
        /// </summary>
        private static bool HasValue(double value)
        {
            return Math.Abs(value) > double.Epsilon && Math.Abs(value - int.MinValue) > double.Epsilon;
        }

        /// <summary>
        /// The inverse of ViewPointInPercent, without its clamping. For example, 50 with extents
        /// -20..50 gives 25.
        /// </summary>
        private float ViewPointInMillimeter(double point, double axisMinimum, double axisMaximum)
        {
            var maxExtent = Math.Max(Math.Abs(axisMinimum), Math.Abs(axisMaximum));
            return (float)(point / 100.0 * maxExtent);
        }

        /// <summary>
        /// Expresses a target coordinate as a percentage of the largest absolute extent, clamped to
        /// -100..100. For example, with extents -20..50, a value of 25 gives 50 and a value of 80
        /// gives 100.
        /// </summary>
        private double ViewPointInPercent(float point, double axisMinimum, double axisMaximum)
        {
            var maxExtent = Math.Max(Math.Abs(axisMinimum), Math.Abs(axisMaximum));
            var percent = point / maxExtent * 100.0;

            if (percent <= 0)
            {
                return Math.Max(-100.0, percent);
            }

            return Math.Min(100.0, percent);
        }

        /// <summary>
        /// Resets every extent to its sentinel and removes the point series, line collections, 3D
        /// rectangles and both tracked series lists. Polygons, polygon series and bitmap tiles are
        /// not cleared here.
        /// </summary>
        void DeleteData()
        {
            point3DMinMax.Reset();
            point3DMinMaxForScanner.Reset();
            intensityMinMax.Reset();

            LcUltimate.View3D.PointLineSeries3D.Clear();
            LcUltimate.ViewXY.FreeformPointLineSeries.Clear();
            LcUltimate.ViewXY.LineCollections.Clear();

            LcUltimate.View3D.Rectangles.Clear();

            series2DList.Clear();
            series3DList.Clear();
        }

        /// <summary>
        /// Rebuilds point3DMinMax from the stored data extents and then widens it by the active
        /// view's shapes. With true, it first rescans the tracked points into the data extents.
        /// </summary>
        void DisplaySpecificationSpan(bool updateFromPoints)
        {
            if (!UserSettingHasBeenLoaded)
            {
                return;
            }

            point3DMinMax.Reset();
            point3DMinMax = new Point3DMinMax(point3DMinMaxForScanner);

            if (Is3D)
            {
                SetMinMax3D(updateFromPoints);
            }
            else
            {
                SetMinMax2D(updateFromPoints);
            }
        }

        /// <summary>
        /// The point scan only widens point3DMinMaxForScanner and does not reset it first, so it
        /// relies on DeleteData having reset it before the new points were loaded.
        /// </summary>
        void SetMinMax3D(bool updateFromPoints)
        {
            if (updateFromPoints)
            {
                foreach (var item in series3DList)
                {
                    if (item.PointsCompactColored == null)
                    {
                        continue;
                    }

                    foreach (var point in item.PointsCompactColored)
                    {
                        if (point3DMinMaxForScanner.XMin > point.X)
                        {
                            point3DMinMaxForScanner.XMin = point.X;
                        }
                        if (point3DMinMaxForScanner.YMin > point.Y)
                        {
                            point3DMinMaxForScanner.YMin = point.Y;
                        }
                        if (point3DMinMaxForScanner.ZMin > point.Z)
                        {
                            point3DMinMaxForScanner.ZMin = point.Z;
                        }
                        if (point3DMinMaxForScanner.XMax < point.X)
                        {
                            point3DMinMaxForScanner.XMax = point.X;
                        }
                        if (point3DMinMaxForScanner.YMax < point.Y)
                        {
                            point3DMinMaxForScanner.YMax = point.Y;
                        }
                        if (point3DMinMaxForScanner.ZMax < point.Z)
                        {
                            point3DMinMaxForScanner.ZMax = point.Z;
                        }
                    }
                }
                point3DMinMax = new Point3DMinMax(point3DMinMaxForScanner);
            }

            // The recipe prisms widen X and Z by their corner points and Y by their height range.
            foreach (var poly3D in LcUltimate.View3D.Polygons)
            {
                foreach (var point in poly3D.Points)
                {
                    if (point3DMinMax.XMin > point.X)
                    {
                        point3DMinMax.XMin = point.X;
                    }
                    if (point3DMinMax.ZMin > point.Z)
                    {
                        point3DMinMax.ZMin = point.Z;
                    }
                    if (point3DMinMax.XMax < point.X)
                    {
                        point3DMinMax.XMax = point.X;
                    }
                    if (point3DMinMax.ZMax < point.Z)
                    {
                        point3DMinMax.ZMax = point.Z;
                    }
                }

                if (point3DMinMax.YMin > poly3D.YMin)
                {
                    point3DMinMax.YMin = poly3D.YMin;
                }
                if (point3DMinMax.YMax < poly3D.YMax)
                {
                    point3DMinMax.YMax = poly3D.YMax;
                }
            }

            // Each 3D rectangle contributes its centre offset by half of its larger side, using
            // the axis pairings written below.
            foreach (var r3D in LcUltimate.View3D.Rectangles)
            {
                var max = r3D.Size.Width > r3D.Size.Height ? r3D.Size.Width / 2 : r3D.Size.Height / 2;
                if (point3DMinMax.XMin > r3D.Center.X + max)
                {
                    point3DMinMax.XMin = r3D.Center.X + max;
                }
                if (point3DMinMax.ZMin > r3D.Center.X + max)
                {
                    point3DMinMax.ZMin = r3D.Center.X + max;
                }
                if (point3DMinMax.YMin > r3D.Center.Y + max)
                {
                    point3DMinMax.YMin = r3D.Center.Y + max;
                }
                if (point3DMinMax.YMax < r3D.Center.Y + max)
                {
                    point3DMinMax.YMax = r3D.Center.Y + max;
                }
                if (point3DMinMax.XMax < r3D.Center.Z + max)
                {
                    point3DMinMax.XMax = r3D.Center.Z + max;
                }
                if (point3DMinMax.ZMax < r3D.Center.Z + max)
                {
                    point3DMinMax.ZMax = r3D.Center.Z + max;
                }
            }
        }

        /// <summary>
        /// In 2D, a point's X is chart X, its Y is chart Z and its Tag holds the height that
        /// TransfortPointCompactColored stored there. So the Tag feeds YMin and YMax, and point Y
        /// feeds ZMin and ZMax.
        /// </summary>
        void SetMinMax2D(bool updateFromPoints)
        {
            if (updateFromPoints)
            {
                foreach (var item in series2DList)
                {
                    if (item.Points == null)
                    {
                        continue;
                    }

                    foreach (var point in item.Points)
                    {
                        if (point3DMinMaxForScanner.XMin > point.X)
                        {
                            point3DMinMaxForScanner.XMin = point.X;
                        }
                        if (point3DMinMaxForScanner.XMax < point.X)
                        {
                            point3DMinMaxForScanner.XMax = point.X;
                        }
                        if (point3DMinMaxForScanner.YMin > (double)point.Tag)
                        {
                            point3DMinMaxForScanner.YMin = (double)point.Tag;
                        }
                        if (point3DMinMaxForScanner.YMax < (double)point.Tag)
                        {
                            point3DMinMaxForScanner.YMax = (double)point.Tag;
                        }
                        if (point3DMinMaxForScanner.ZMin > point.Y)
                        {
                            point3DMinMaxForScanner.ZMin = point.Y;
                        }
                        if (point3DMinMaxForScanner.ZMax < point.Y)
                        {
                            point3DMinMaxForScanner.ZMax = point.Y;
                        }
                    }
                }
                point3DMinMax = new Point3DMinMax(point3DMinMaxForScanner);
            }

            // Recipe rectangles and line segments widen only X and Z, because the plan view has no
            // height.
            foreach (var lc in LcUltimate.ViewXY.PolygonSeries)
            {
                foreach (var point in lc.Points)
                {
                    if (point3DMinMax.XMin > point.X)
                    {
                        point3DMinMax.XMin = point.X;
                    }
                    if (point3DMinMax.XMax < point.X)
                    {
                        point3DMinMax.XMax = point.X;
                    }
                    if (point3DMinMax.ZMin > point.Y)
                    {
                        point3DMinMax.ZMin = point.Y;
                    }
                    if (point3DMinMax.ZMax < point.Y)
                    {
                        point3DMinMax.ZMax = point.Y;
                    }
                }
            }

            foreach (var lc in LcUltimate.ViewXY.LineCollections)
            {
                foreach (var point in lc.Lines)
                {
                    if (point3DMinMax.XMin > point.AX)
                    {
                        point3DMinMax.XMin = point.AX;
                    }
                    if (point3DMinMax.XMax < point.AX)
                    {
                        point3DMinMax.XMax = point.AX;
                    }
                    if (point3DMinMax.ZMin > point.AY)
                    {
                        point3DMinMax.ZMin = point.AY;
                    }
                    if (point3DMinMax.ZMax < point.AY)
                    {
                        point3DMinMax.ZMax = point.AY;
                    }
                    if (point3DMinMax.XMin > point.BX)
                    {
                        point3DMinMax.XMin = point.BX;
                    }
                    if (point3DMinMax.XMax < point.BX)
                    {
                        point3DMinMax.XMax = point.BX;
                    }
                    if (point3DMinMax.ZMin > point.BY)
                    {
                        point3DMinMax.ZMin = point.BY;
                    }
                    if (point3DMinMax.ZMax < point.BY)
                    {
                        point3DMinMax.ZMax = point.BY;
                    }
                }
            }
        }

        private void SetRange(double value)
        {
            if (intensityMinMax.Min > value)
            {
                intensityMinMax.Min = value;
            }

            if (intensityMinMax.Max < value)
            {
                intensityMinMax.Max = value;
            }
        }

        /// <summary>
        /// Adds one 3D series holding the array, then one 2D series holding a plan-view copy of it,
        /// so both lists grow together. A null array adds neither.
        /// </summary>
        private void Set3DSeries(SeriesPointCompactColored3D[] series3DCompactColored)
        {
            if (series3DCompactColored == null)
            {
                return;
            }

            Add3DSeries(LcUltimate);

            series3DList[series3DList.Count - 1].PointsCompactColored = series3DCompactColored;

            Add2DSeries(LcUltimate);

            series2DList[series2DList.Count - 1].Points = TransfortPointCompactColored(series3DCompactColored);
        }

        /// <summary>
        /// Scales a value with ScaleToFine and formats it with three decimals for labels. For
        /// example, a scaled value of 1.5 prints as "1.500".
        /// </summary>
        private string Nim(double d)
        {
            return mmToUnitConverter.ScaleToFine(d).ToString("0.000");
        }

        /// <summary>
        /// The extents are held in coarse units while 3D is active, so both records are scaled to
        /// coarse before ResetZoom computes the camera from them.
        /// </summary>
        private void Show3DView()
        {
            LcUltimate.BeginUpdate();
            LcUltimate.ActiveView = ActiveView.View3D;
            point3DMinMax.XMax = mmToUnitConverter.ScaleToCoarse(point3DMinMax.XMax);
            point3DMinMax.XMin = mmToUnitConverter.ScaleToCoarse(point3DMinMax.XMin);
            point3DMinMax.YMax = mmToUnitConverter.ScaleToCoarse(point3DMinMax.YMax);
            point3DMinMax.YMin = mmToUnitConverter.ScaleToCoarse(point3DMinMax.YMin);
            point3DMinMax.ZMax = mmToUnitConverter.ScaleToCoarse(point3DMinMax.ZMax);
            point3DMinMax.ZMin = mmToUnitConverter.ScaleToCoarse(point3DMinMax.ZMin);

            point3DMinMaxForScanner.XMax = mmToUnitConverter.ScaleToCoarse(point3DMinMaxForScanner.XMax);
            point3DMinMaxForScanner.XMin = mmToUnitConverter.ScaleToCoarse(point3DMinMaxForScanner.XMin);
            point3DMinMaxForScanner.YMax = mmToUnitConverter.ScaleToCoarse(point3DMinMaxForScanner.YMax);
            point3DMinMaxForScanner.YMin = mmToUnitConverter.ScaleToCoarse(point3DMinMaxForScanner.YMin);
            point3DMinMaxForScanner.ZMax = mmToUnitConverter.ScaleToCoarse(point3DMinMaxForScanner.ZMax);
            point3DMinMaxForScanner.ZMin = mmToUnitConverter.ScaleToCoarse(point3DMinMaxForScanner.ZMin);

            ResetZoom();

            // Reassigning the stored values runs the setters again, which applies pixel size and
            // zoom behaviour to the view that just became active.
            PixelSize = pixelSize;
            ZoomMode = zoomMode;

            LcUltimate.EndUpdate();
        }

        /// <summary>
        /// Undoes Show3DView's scaling with ScaleFromCoarse, so that the 2D extents line up with
        /// the 2D point coordinates again.
        /// </summary>
        private void Show2DView()
        {
            LcUltimate.BeginUpdate();
            LcUltimate.ActiveView = ActiveView.ViewXY;

            point3DMinMax.XMax = mmToUnitConverter.ScaleFromCoarse(point3DMinMax.XMax);
            point3DMinMax.XMin = mmToUnitConverter.ScaleFromCoarse(point3DMinMax.XMin);
            point3DMinMax.YMax = mmToUnitConverter.ScaleFromCoarse(point3DMinMax.YMax);
            point3DMinMax.YMin = mmToUnitConverter.ScaleFromCoarse(point3DMinMax.YMin);
            point3DMinMax.ZMax = mmToUnitConverter.ScaleFromCoarse(point3DMinMax.ZMax);
            point3DMinMax.ZMin = mmToUnitConverter.ScaleFromCoarse(point3DMinMax.ZMin);

            point3DMinMaxForScanner.XMax = mmToUnitConverter.ScaleFromCoarse(point3DMinMaxForScanner.XMax);
            point3DMinMaxForScanner.XMin = mmToUnitConverter.ScaleFromCoarse(point3DMinMaxForScanner.XMin);
            point3DMinMaxForScanner.YMax = mmToUnitConverter.ScaleFromCoarse(point3DMinMaxForScanner.YMax);
            point3DMinMaxForScanner.YMin = mmToUnitConverter.ScaleFromCoarse(point3DMinMaxForScanner.YMin);
            point3DMinMaxForScanner.ZMax = mmToUnitConverter.ScaleFromCoarse(point3DMinMaxForScanner.ZMax);
            point3DMinMaxForScanner.ZMin = mmToUnitConverter.ScaleFromCoarse(point3DMinMaxForScanner.ZMin);

            PixelSize = pixelSize;
            ZoomMode = zoomMode;

            LcUltimate.EndUpdate();
        }

        /// <summary>
        /// Builds the plan-view copy of a 3D block. X stays X, the 3D Z becomes Y and the 3D height
        /// is kept in Tag. All three are taken through ScaleFromCoarse.
        /// </summary>
        Arction.Wpf.Charting.SeriesPoint[] TransfortPointCompactColored(SeriesPointCompactColored3D[] series3dData)
        {
            var series = new Arction.Wpf.Charting.SeriesPoint[series3dData.Length];

            // The outer loop runs exactly once, and n advances together with i.
            for (int s = 0, n = 0; s < 1; s++)
            {
                for (int i = 0; i < series3dData.Length; i++, n++)
                {
                    series[n].X = mmToUnitConverter.ScaleFromCoarse(series3dData[i].X);
                    series[n].Y = mmToUnitConverter.ScaleFromCoarse(series3dData[i].Z);
                    series[n].Tag = mmToUnitConverter.ScaleFromCoarse(series3dData[i].Y);

                    // BitConverter.GetBytes returns the packed ARGB integer low byte first on
                    // little-endian machines. Reading indexes 3, 2, 1 and 0 therefore gives alpha,
                    // red, green and blue.
                    byte[] colorBytes = BitConverter.GetBytes(series3dData[i].Color);

                    series[n].PointColor = Color.FromArgb(colorBytes[3], colorBytes[2], colorBytes[1], colorBytes[0]);
                }
            }

            return series;
        }

        /// <summary>
        /// Gives the average X and Z of the polygon's points. For example, a profile triangle with
        /// points (0,0), (30,0) and (0,0) gives X = 10. The middle constructor argument, which
        /// becomes Y, is half of the polygon's height range. An empty polygon gives the origin.
        /// </summary>
        SeriesPointCompactColored3D Get3DMouseLocation(Polygon3D poly3D)
        {
            var pointCount = poly3D.Points.Length;

            if (pointCount == 0)
            {
                return new SeriesPointCompactColored3D(0, 0, 0, System.Drawing.Color.FromName("Transparent").ToArgb());
            }

            double x = 0, y = 0;

            foreach (var point3D in poly3D.Points)
            {
                x += point3D.X;
                y += point3D.Z;
            }

            var xPos = (float)(x / poly3D.Points.Length);
            var zPos = (float)((poly3D.YMax - poly3D.YMin) / 2);
            var yPos = (float)(y / poly3D.Points.Length);

            return new SeriesPointCompactColored3D(xPos, zPos, yPos, System.Drawing.Color.FromName("Transparent").ToArgb());
        }

        /// <summary>
        /// Builds the profile arrow: the main segment plus two 100-unit barbs at its end point. The
        /// title is placed 100 pixels up and left of the midpoint, and its position is stored for
        /// the range handlers.
        /// </summary>
        LineCollection Create2DLineElementPoly(LightningChartUltimate chart, double startX, double startY, double endX, double endY, BatchMeasurementRecipe recipe, Color recipeColor)
        {
            var lineColor = Color.FromArgb(125, recipeColor.R, recipeColor.G, recipeColor.B);
            var distance = Math.Abs(endX - startX);
            var tolerance = double.Epsilon;

            double angle;
            if (distance >= tolerance)
            {
                // The angle is the direction of travel plus 90 degrees. For example, a profile
                // from (0,0) to (100,0) gives 90, and a vertical profile gives 180 going up in Y
                // or 0 going down.
                angle = Math.Atan((endY - startY) / (endX - startX)) * (180 / Math.PI) + (endX > startX ? 90 : 270);
            }
            else
            {
                angle = endY > startY ? 180 : 0;
            }

            // Adding 135 and 45 degrees puts the barbs 45 degrees either side of the backward
            // direction. For the (0,0) to (100,0) example, they end at about (29.3, -70.7) and
            // (29.3, 70.7).
            var arrowBeamUpAngle = (angle + 135) * (Math.PI / 180);
            var arrowBeamDownAngle = (angle + 45) * (Math.PI / 180);

            var annotationXValue = (int)(chart.ViewXY.XAxes[0].ValueToCoord((startX + endX) / 2, true)) - 100;
            var annotationYValue = (int)(chart.ViewXY.YAxes[0].ValueToCoord((startY + endY) / 2, true)) - 100;

            var series = new LineCollection()
            {
                MouseInteraction = true,
                Tag = recipe,
                Title =
                {
                    Text = recipe.Name,
                    Color = System.Windows.Media.Colors.Blue,
                    HorizontalAlign = AlignmentHorizontal.Center,
                    VerticalAlign = AlignmentVertical.Bottom,
                    Offset = new PointIntXY(chart, annotationXValue, annotationYValue),
                    Visible = true,
                    MouseInteraction = false,
                    Font = new WpfFont { Size = 12 },
                    Shadow = new TextShadow { Style = TextShadowStyle.Soft }
                },
                Lines = new[]
                {
                    new SegmentLine(startX, startY, endX, endY),
                    new SegmentLine(endX, endY, endX + 100 * Math.Cos(arrowBeamUpAngle), endY + 100 * Math.Sin(arrowBeamUpAngle)),
                    new SegmentLine(endX, endY, endX + 100 * Math.Cos(arrowBeamDownAngle), endY + 100 * Math.Sin(arrowBeamDownAngle)),
                },
                LineStyle = new Arction.Wpf.Charting.LineStyle() { Color = lineColor, Width = 5 }
            };

            LcUltimate.ViewXY.XAxes[0].CoordToValue(series.Title.Offset.X, out double titleX, false);
            LcUltimate.ViewXY.YAxes[0].CoordToValue(series.Title.Offset.Y, out double titleY, false);
            RecipeAutoPosition[series] = new Point(titleX, titleY);

            return series;
        }

        /// <summary>
        /// Returns the point that lies distance units from the start along the direction towards
        /// the end. For example, from (0,0) towards (3,4) with distance 10, it gives (6,8).
        /// </summary>
        Point TwoDLineElementPoint(double sX, double sY, double eX, double eY, double distance)
        {
            var xDistance = Math.Abs(eX - sX);
            var tolerance = double.Epsilon;

            double angle;
            if (xDistance >= tolerance)
            {
                var slope = (eY - sY) / (eX - sX);
                // Math.Atan only covers -90 to 90 degrees, so adding pi when the end lies left of
                // the start turns the direction the right way. A vertical line takes plus or minus
                // pi/2 directly, which avoids dividing by zero.
                angle = Math.Atan(slope) + (eX > sX ? 0 : Math.PI);
            }
            else
            {
                angle = eY > sY ? Math.PI / 2 : -Math.PI / 2;
            }

            var xPos = sX + distance * Math.Cos(angle);
            var yPos = sY + distance * Math.Sin(angle);

            return new Point(xPos, yPos);
        }

        /// <summary>
        /// Drops all 2D result markers beyond the tracked data series and draws them again for the
        /// current axis range. It does nothing in 3D.
        /// </summary>
        void UpdateFreeformPointLineSeries()
        {
            if (Is3D)
            {
                return;
            }

            LcUltimate.BeginUpdate();

            while (LcUltimate.ViewXY.FreeformPointLineSeries.Count > series2DList.Count)
            {
                var count = LcUltimate.ViewXY.FreeformPointLineSeries.Count - 1;
                LcUltimate.ViewXY.FreeformPointLineSeries.RemoveAt(count);
            }

            foreach (var recipe in Recipes)
            {
                UpdateAreaResults(LcUltimate, recipe.Key);
            }

            LcUltimate.EndUpdate();
        }
        #endregion
        #region Structs
        /// <summary>
        /// Axis extents, in units that depend on the active view. After Reset, the first compared
        /// value replaces each minimum and each maximum.
        /// </summary>
        public struct Point3DMinMax
        {
            public double XMin;
            public double XMax;
            public double YMin;
            public double YMax;
            public double ZMin;
            public double ZMax;

            public Point3DMinMax(Point3DMinMax other)
            {
                XMin = other.XMin;
                XMax = other.XMax;
                YMin = other.YMin;
                YMax = other.YMax;
                ZMin = other.ZMin;
                ZMax = other.ZMax;
            }

            /// <summary>
            /// Starts each minimum at int.MaxValue and each maximum at int.MinValue. HasValue
            /// treats a maximum still at int.MinValue as having no data.
            /// </summary>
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
        /// Any value other than None makes ToolMode and the mouse handlers take the left mouse
        /// button away from pan and zoom.
        /// </summary>
        public enum DrawToolMode
        {
            None,
            DrawArea,
            DrawLine,
            DrawTemplateSearchArea,
            DrawTemplateSearchArea2,
        }

        /// <summary>
        /// Intensity range for a CSV cloud. After Reset, the first value passed to SetRange becomes
        /// both the minimum and the maximum.
        /// </summary>
        public struct IntensityMinMax
        {
            public double Min;
            public double Max;

            public void Reset()
            {
                Min = int.MaxValue;
                Max = int.MinValue;
            }
        }
        #endregion

        /// <summary>
        /// Collects the colours of the 2D points inside the recipe rectangle as packed integers,
        /// sized from the grid spacing of the first series. The result is empty when there are
        /// fewer than 5 points or the rectangle is inverted.
        /// </summary>
        public void FindTemplateArea(BatchTemplateMatchRecipe templateMatchRecipe, out int[] points, out int width, out int height)
        {
            width = 0;
            height = 0;
            points = new int[width * height];

            if (series2DList.Count == 0 || series2DList[0].Points.Length < 5)
            {
                return;
            }

            if (templateMatchRecipe.RectArea.Left > templateMatchRecipe.RectArea.Right
                || templateMatchRecipe.RectArea.Top > templateMatchRecipe.RectArea.Bottom)
            {
                return;
            }

            double xDistance = 0;
            double yDistance = 0;

            int i = 0;
            // The spacing is the first nonzero gap between consecutive points of the first series.
            // For example, X values of 0, 0 and 0.5 give 0.5.
            while (Math.Abs(xDistance) < double.Epsilon)
            {
                xDistance = series2DList[0].Points[i + 1].X - series2DList[0].Points[i++].X;
            }

            int j = 0;
            while (Math.Abs(yDistance) < double.Epsilon)
            {
                yDistance = series2DList[0].Points[j + 1].Y - series2DList[0].Points[j++].Y;
            }

            // For example, a rectangle 10 wide at a spacing of 0.5 gives 20 columns. Values are
            // cut down to whole numbers.
            width = (int)((templateMatchRecipe.RectArea.Right - templateMatchRecipe.RectArea.Left) / xDistance);
            height = (int)((templateMatchRecipe.RectArea.Bottom - templateMatchRecipe.RectArea.Top) / yDistance);

            points = new int[width * height];

            int count = 0;
            // Points are stored in series order, as they are found inside the rectangle, until
            // width times height values have been collected.
            foreach (var series in series2DList)
            {
                if (count >= (width * height))
                {
                    return;
                }

                foreach (var point in series.Points)
                {
                    if (count >= (width * height))
                    {
                        break;
                    }

                    if (point.X >= templateMatchRecipe.RectArea.Left
                        && point.X <= templateMatchRecipe.RectArea.Right
                        && point.Y >= templateMatchRecipe.RectArea.Top
                        && point.Y <= templateMatchRecipe.RectArea.Bottom)
                    {
                        // Opaque pixels are packed with the bytes in blue, green, red, alpha
                        // order. On a little-endian machine, ToInt32 reads them as 0xFFRRGGBB.
                        byte[] bytes = { point.PointColor.B, point.PointColor.G, point.PointColor.R, 255 };
                        points[count++] = BitConverter.ToInt32(bytes, 0);
                    }
                }
            }
        }
    }
}
