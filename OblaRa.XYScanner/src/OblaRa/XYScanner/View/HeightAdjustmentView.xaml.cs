/*
 * Plots surface heights and intensities in a LightningChart XY view, with a left Z axis, a fixed
 * 0–255 intensity axis on the right, validation bands and an average line. Data comes in on two
 * paths. CopyPoints stores a whole point cloud and sets redraw; CopyLinePoints queues per-layer
 * scan lines and sets updateGraph. Each UpdateGraph call then draws whichever is pending under
 * lockObject. Per-layer height series occupy PointLineSeries indexes 0 to layersPoints-1 and their
 * intensity series the next layersPoints indexes. CreateChart must run first, since most members
 * use Chart and its series directly.
 */
using static OblaRa.FsApiNet.Model.FsApi;
using OblaRa.XYScanner.View.Converters;
using JalteVia.View;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views;
using Point = OblaRa.FsApiNet.Model.FsApi.Point;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// HeightAdjustmentView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HeightAdjustmentView : UserControl, IView
    {
        public string Header => "Height Adjustment";
        public bool Resizable { get; set; }

        public event VisibilityChangedHandler VisibilityChanged;
        /// <summary>
        /// Raised from the Y-axis range handler whenever the left axis range changes, after
        /// VisibleYMin and VisibleYMax have been updated.
        /// </summary>
        public event RangeChanged RangeChangedEvent;
        /// <summary>
        /// Raised from the legend checkbox handler with the new visibility of an intensity entry.
        /// </summary>
        public event IntensityChanged IntensityChangedEvent;
        public Arction.Wpf.Charting.LightningChartUltimate Chart { get; private set; }

        /// <summary>
        /// Set from SetBandLimits and overwritten with the clamped Y range each time the left axis
        /// range changes.
        /// </summary>
        public double VisibleYMin;
        public double VisibleYMax;
        /// <summary>
        /// Centre of the two validation lines drawn in cloud mode; zero selects a half-gap of 100
        /// before scaling, any other value 200.
        /// </summary>
        public int LimitCenter;

        private NLog.Logger log => AppServices.Logger;

        private readonly MicrometerToUnitConverter measureUnitConverter = new MicrometerToUnitConverter();
        /// <summary>
        /// Guards chart edits and the zPoints swap. Monitor locks are reentrant, so setters that
        /// lock again while already inside this lock do not block.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Filled by CopyLinePoints without the lock, because the queue is concurrent. It is capped
        /// at 1000 lines by dropping the oldest entry.
        /// </summary>
        private readonly ConcurrentQueue<ScanLine> zPointsBuffer = new ConcurrentQueue<ScanLine>();
        /// <summary>
        /// Keeps only the latest scan line per layer id; the key doubles as the PointLineSeries
        /// index of that layer.
        /// </summary>
        private readonly Dictionary<int, ScanLine> zPointsTmp = new Dictionary<int, ScanLine>();
        /// <summary>
        /// Point cloud snapshot copied in CopyPoints and drawn by UpdateGraph.
        /// </summary>
        private IList<Point> zPoints = new List<Point>();

        private FreeformPointLineSeries scatterSeries;
        private FreeformPointLineSeries validationSeries1;
        private FreeformPointLineSeries validationSeries2;
        private FreeformPointLineSeries intensitySeries;

        private Band validationBand1;
        private Band validationBand2;
        private Band averageBand;
        private ValueRangePalette valueRangePalette = new ValueRangePalette();

        /// <summary>
        /// Number of layers accepted from the queue, set by ResetSurfaces; lines with a layer id at
        /// or above it are discarded in UpdateGraph.
        /// </summary>
        private int layers = 1;

        private bool zoomLimits;
        private int sensorX = 2048;
        private int sensorY = 1088;

        /// <summary>
        /// Set by CopyPoints and cleared by UpdateGraph once the cloud is drawn; while it is set,
        /// further clouds are ignored.
        /// </summary>
        private bool redraw;
        /// <summary>
        /// Set by CopyLinePoints and cleared by UpdateGraph after the queued lines are drawn.
        /// </summary>
        private bool updateGraph;
        private bool validationsVisible;
        private bool updateIntensity = true;
        private bool isLayers;
        /// <summary>
        /// bandTop holds the lower Z limit (minZ) and bandBottom the upper one (maxZ), both in
        /// unscaled units; they are scaled with ScaleToFine wherever they feed zoom or palette
        /// values.
        /// </summary>
        private double bandTop;
        private double bandBottom;
        /// <summary>
        /// Upper X zoom limit, kept already scaled; the 11000 default is used as is.
        /// </summary>
        private double intensityMax = 11000;
        private double averageZLevelLine;
        private string header;

        public HeightAdjustmentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the chart once, because a second call returns at once. Axes, bands and series are
        /// created between BeginUpdate and EndUpdate, and the chart is added to the grid only at
        /// the end. Series order matters: PointLineSeries indexes are computed elsewhere from
        /// layersPoints, so the top-surface series must come before the bottom-surface ones.
        /// </summary>
        public void CreateChart()
        {
            if (this.Chart != null) return;

            this.Chart = new Arction.Wpf.Charting.LightningChartUltimate();
            this.Chart.BeginUpdate();
            this.Chart.ChartMessage += Chart_ChartMessage;

            this.Chart.Title = new ChartTitle()
            {
                Text = string.Empty,
                Visible = false
            };
            this.Chart.ColorTheme = ColorTheme.BureauBlack;
            this.Chart.ChartBackground = new Fill()
            {
                Color = Colors.White,
                GradientFill = GradientFill.Solid
            };
            this.Chart.Background = Brushes.White;

            Arction.Wpf.Charting.Views.ViewXY.ViewXY view = this.Chart.ViewXY;
            view.GraphBackground = new Fill()
            {
                Color = Colors.White,
                GradientFill = GradientFill.Solid
            };
            // Keeps all assigned points instead of dropping older ones.
            view.DropOldSeriesData = false;
            view.DropOldEventMarkers = false;
            view.TitlesAutoPlacement.Enabled = true;
            view.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.BottomAlignedWithFullWidth;
            view.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.LeftAlignedWithFullHeight;
            view.AxisLayout.AutoAdjustMargins = true;

            AxisX axisX = view.XAxes[0];
            axisX.Title = new AxisXTitle
            {
                Visible = true,
                Text = $"Height of points [{measureUnitConverter.GetUnitLabel()}]",
                MouseInteraction = false,
                Color = Colors.DarkGray,
                MoveByMouse = false
            };
            axisX.ScrollMode = XAxisScrollMode.None;
            axisX.ValueType = AxisValueType.Number;
            axisX.MouseScaling = false;
            axisX.MouseInteraction = false;

            AxisY axisYl = view.YAxes[0];
            axisYl.Title = new AxisYTitle
            {
                Visible = true,
                Text = $"Z [{measureUnitConverter.GetUnitLabel()}]",
                MouseInteraction = false,
                Color = Colors.DarkGray,
                MoveByMouse = false
            };
            // The palette is built from bandTop and bandBottom here, so SetBandLimits should run
            // before this for the colours to span the real limits. Chart is already assigned,
            // which ValueRangeChanged needs.
            if (UsePalette)
            {
                axisYl.UsePalette = true;
                ValueRangeChanged();
            }

            axisYl.MouseScaling = false;
            axisYl.MouseInteraction = false;

            AxisY axisYr = new AxisY(view)
            {
                Title = new AxisYTitle
                {
                    Visible = true,
                    Text = "Intensity",
                    MouseInteraction = false,
                    Color = Colors.DarkGray,
                    MoveByMouse = false
                },
                Minimum = 0,
                Maximum = 255,
                MouseInteraction = false,
                MouseScaling = false,
                AllowAutoYFit = false,
                ValueType = AxisValueType.Number,
                Visible = true,
                LabelsVisible = true,
                AxisThickness = 10,
                MajorGrid = { Visible = true },
                LabelsColor = Colors.Black,
                AxisColor = Color.FromArgb(205, 128, 128, 128)
            };
            // Any zoom or pan on the intensity axis is immediately reset to 0..255.
            axisYr.RangeChanged += (sender, args) => { view.YAxes[1].SetRange(0.0, 255.0); };
            view.YAxes.Add(axisYr);

            view.LegendBoxes[0].ScrollBarVisibility = LegendBoxBase.LegendBoxScrollBarVisibility.None;
            view.LegendBoxes[0].Offset = new PointIntXY(-20, -20);
            view.LegendBoxes[0].Layout = LegendBoxLayout.Vertical;
            view.LegendBoxes[0].HighlightSeriesTitleColor = Colors.Brown;
            view.LegendBoxes[0].CheckBoxStateChanged += LegendBox1_CheckBoxStateChanged;

            // Shades everything below the lower limit; SetBandLimits later moves ValueEnd to the
            // new minZ.
            validationBand1 = new Band(view, view.XAxes[0], view.YAxes[0])
            {
                Binding = AxisBinding.Y,
                ValueBegin = double.MinValue,
                ValueEnd = bandTop,
                ShowInLegendBox = false,
                Behind = true,
                MouseInteraction = false,
                IncludeInAutoFit = true,
                MoveByMouse = false,
                MouseResize = false,
                MouseHighlight = MouseOverHighlight.None,
                Fill = new Fill
                {
                    Color = Color.FromArgb(126, 240, 128, 128),
                    GradientFill = GradientFill.Solid
                }
            };

            // Shades from the upper limit up to a fixed 50000; SetBandLimits later moves
            // ValueBegin to the new maxZ.
            validationBand2 = new Band(view, view.XAxes[0], view.YAxes[0])
            {
                Binding = AxisBinding.Y,
                ValueBegin = bandBottom,
                ValueEnd = 50000,
                ShowInLegendBox = false,
                Behind = true,
                MouseInteraction = false,
                IncludeInAutoFit = true,
                MoveByMouse = false,
                MouseResize = false,
                MouseHighlight = MouseOverHighlight.None,
                Fill = new Fill
                {
                    Color = Color.FromArgb(126, 240, 128, 128),
                    GradientFill = GradientFill.Solid
                }
            };

            // Zero-width band whose border draws a horizontal line at AverageZLevelLine. In
            // palette mode its colour is replaced with the palette colour of the average each time
            // a cloud is drawn.
            averageBand = new Band(view, view.XAxes[0], view.YAxes[0])
            {
                Title = new SeriesTitle
                {
                    Text = "Average"
                },
                Binding = AxisBinding.Y,
                ValueBegin = AverageZLevelLine,
                ValueEnd = AverageZLevelLine,
                Behind = true,
                MouseInteraction = false,
                IncludeInAutoFit = true,
                MoveByMouse = false,
                MouseResize = false,
                MouseHighlight = MouseOverHighlight.None,
                BorderColor = UsePalette ? Colors.Lime : Colors.Black,
                BorderWidth = 0.5F,
                Fill = new Fill
                {
                    Color = UsePalette ? Color.FromArgb(153, 0, 255, 0) : Colors.Black,
                    GradientFill = GradientFill.Solid
                }
            };

            view.Bands.Add(validationBand1);
            view.Bands.Add(validationBand2);
            view.Bands.Add(averageBand);

            // Point-cloud series in scaled X and Y. With the palette on, each point's fill comes
            // from the palette via PointToSeriesPoint.
            scatterSeries = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0])
            {
                Title = new SeriesTitle { Text = "2D" },
                PointsVisible = true,
                LineVisible = false,
                AssignXAxisIndex = 0,
                AssignYAxisIndex = 0,
                UsePalette = UsePalette,
                IndividualPointColoring = UsePalette ? PointColoringTarget.PointFillColor : PointColoringTarget.None,
                PointStyle = new PointShapeStyle
                {
                    Height = 5,
                    Width = 5,
                    Color1 = Colors.Black,
                    BorderColor = UsePalette ? Colors.Transparent : Colors.Black,
                    GradientFill = GradientFillPoint.None,
                    BorderWidth = 0,
                    Shape = Shape.FillCircle
                }
            };

            view.FreeformPointLineSeries.Add(scatterSeries);

            // One series per layer: 1 when IsLayers is off, 9 when it is on. The IsLayers setter
            // rebuilds these collections with the same order.
            for (int i = 0; i < this.layersPoints; i++)
            {
                view.PointLineSeries.Add(CreateTopSurfaceOnePoint(i));
            }

            for (int i = 0; i < this.layersPoints; i++)
            {
                view.PointLineSeries.Add(CreateBottomSurfaceOnePoint(i));
            }

            view.LineSeriesCursors.Add(new Arction.Wpf.Charting.Views.ViewXY.LineSeriesCursor(this.Chart.ViewXY, this.Chart.ViewXY.XAxes[0])
            {
                SnapToPoints = true
            });

            // Upper and lower validation lines; only the first shows in the legend, and its title
            // is matched by the legend handler to toggle both together.
            validationSeries1 = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0])
            {
                MouseInteraction = false,
                LineStyle = { Color = Colors.Green, Pattern = (LinePattern)252645135 },
                Title = new SeriesTitle { Text = "Validation high" },
                Visible = false
            };
            view.FreeformPointLineSeries.Add(validationSeries1);

            validationSeries2 = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0])
            {
                MouseInteraction = false,
                LineStyle = { Color = Colors.Green, Pattern = (LinePattern)252645135 },
                ShowInLegendBox = false,
                Visible = false
            };
            view.FreeformPointLineSeries.Add(validationSeries2);

            // Cloud-mode intensity series plotted against the right axis (index 1).
            FreeformPointLineSeries intensityPointLineSeries = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0])
            {
                Title = new SeriesTitle { Text = "Intensity" },
                LineVisible = false,
                PointsVisible = true,
                AssignXAxisIndex = 0,
                AssignYAxisIndex = 1,
                MouseInteraction = false,
                PointStyle = new PointShapeStyle
                {
                    Height = 5,
                    Width = 5,
                    Color1 = Colors.DarkGray,
                    BorderColor = Colors.DarkGray,
                    GradientFill = GradientFillPoint.None,
                    BorderWidth = 0,
                    Shape = Shape.FillCircle
                }
            };
            this.intensitySeries = intensityPointLineSeries;
            view.FreeformPointLineSeries.Add(intensitySeries);

            // Runs the ValidationLimitsVisible setter, which needs the validation series created
            // above.
            this.ValidationLimitsVisible = this.UseValidationLimits;

            this.Chart.MouseDoubleClick += LightningChartUltimate1_MouseDoubleClick;

            // Sets the initial range and only then attaches the clamping handlers, so later axis
            // changes are held within the zoom limits.
            this.ZoomToLimits();
            this.EnableZoomLimits();

            this.Chart.EndUpdate();

            GridHeightAdjustment.Children.Add(this.Chart);
        }

        public bool UseValidationLimits { get; set; }
        public bool UsePalette { get; set; }

        /// <summary>
        /// Setting this shows or hides both validation lines and their legend entries; it needs
        /// CreateChart to have run.
        /// </summary>
        public bool ValidationLimitsVisible
        {
            get { return validationsVisible; }
            set
            {
                this.validationsVisible = value;

                lock (this.lockObject)
                {
                    this.Chart.BeginUpdate();
                    this.validationSeries1.Visible = this.validationsVisible;
                    this.validationSeries2.Visible = this.validationsVisible;
                    this.validationSeries1.ShowInLegendBox = this.validationsVisible;
                    this.validationSeries2.ShowInLegendBox = this.validationsVisible;
                    this.Chart.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Equal values are skipped. double.Equals treats NaN as equal to NaN, so repeated NaN
        /// assignments do nothing. Otherwise both band ends move to the new level.
        /// </summary>
        public double AverageZLevelLine
        {
            get { return averageZLevelLine; }
            set
            {
                if (value.Equals(averageZLevelLine)) return;

                this.averageZLevelLine = value;

                lock (this.lockObject)
                {
                    this.Chart.BeginUpdate();
                    this.averageBand.ValueBegin = this.averageZLevelLine;
                    this.averageBand.ValueEnd = this.averageZLevelLine;
                    this.Chart.EndUpdate();
                }
            }
        }

        public double MinZoomX => 0;

        /// <summary>
        /// The getter returns the stored, already scaled value and the setter scales its input
        /// first, so a value read back is not the value written.
        /// </summary>
        public double MaxZoomX
        {
            get => this.intensityMax;
            set => this.intensityMax = this.measureUnitConverter.ScaleToFine(value);
        }

        /// <summary>
        /// Lower Y zoom limit: 100 unscaled units below bandTop, then scaled. For bandTop 500 and
        /// bandBottom 900 the Y zoom window is 400..1000 before scaling.
        /// </summary>
        public double MinZoomY => this.measureUnitConverter.ScaleToFine(bandTop - 100.0);

        public double MaxZoomY => this.measureUnitConverter.ScaleToFine(bandBottom + 100.0);

        /// <summary>
        /// In layer mode the intensity PointLineSeries that hold points are shown; in cloud mode
        /// the single intensitySeries is shown, and only if it has points. Turning it off hides
        /// both kinds.
        /// </summary>
        public bool IsIntensity
        {
            get => this.updateIntensity;
            set
            {
                this.updateIntensity = value;

                lock (this.lockObject)
                {
                    this.Chart.BeginUpdate();
                    var seriesCollection = this.Chart.ViewXY;
                    for (int i = this.layersPoints; i < 2 * this.layersPoints; i++)
                    {
                        bool visible = this.updateIntensity && this.IsLayers && seriesCollection.PointLineSeries[i].PointCount > 0;
                        seriesCollection.PointLineSeries[i].Visible = visible;
                        seriesCollection.PointLineSeries[i].ShowInLegendBox = visible;
                    }
                    this.intensitySeries.Visible = this.updateIntensity && !this.IsLayers && this.intensitySeries.PointCount > 0;
                    this.intensitySeries.ShowInLegendBox = this.updateIntensity && !this.IsLayers && this.intensitySeries.PointCount > 0;
                    this.Chart.EndUpdate();
                }

                log.Debug("View: update intensity := " + (value ? "on" : "off"));
            }
        }

        /// <summary>
        /// The flag is stored before the rebuild because layersPoints, and so the number of series
        /// created, depends on it. All per-layer series are replaced, so drawn layer data is
        /// dropped.
        /// </summary>
        public bool IsLayers
        {
            get => this.isLayers;
            set
            {
                this.isLayers = value;

                lock (this.lockObject)
                {
                    this.Chart.BeginUpdate();

                    var seriesCollection = this.Chart.ViewXY;
                    seriesCollection.PointLineSeries.Clear();

                    for (int i = 0; i < this.layersPoints; i++)
                    {
                        seriesCollection.PointLineSeries.Add(CreateTopSurfaceOnePoint(i));
                    }

                    for (int i = 0; i < this.layersPoints; i++)
                    {
                        seriesCollection.PointLineSeries.Add(CreateBottomSurfaceOnePoint(i));
                    }

                    this.Chart.EndUpdate();
                }

                log.Debug("View: IsLayers := " + (value ? "on" : "off"));
            }
        }

        /// <summary>
        /// Series count per group: 9 in layer mode, 1 otherwise.
        /// </summary>
        private int layersPoints => this.IsLayers ? 9 : 1;

        public void EnableZoomLimits()
        {
            // The flag stops the handlers from being attached twice, which would clamp twice per
            // change.
            if (this.zoomLimits) return;

            lock (this.lockObject)
            {
                this.Chart.ViewXY.XAxes[0].RangeChanged += HeightAdjustmentView_XRangeChanged;
                this.Chart.ViewXY.YAxes[0].RangeChanged += HeightAdjustmentView_YRangeChanged;
            }

            this.zoomLimits = true;
        }

        public void DisableZoomLimits()
        {
            if (!this.zoomLimits) return;

            this.Chart.ViewXY.XAxes[0].RangeChanged -= HeightAdjustmentView_XRangeChanged;
            this.Chart.ViewXY.YAxes[0].RangeChanged -= HeightAdjustmentView_YRangeChanged;

            this.zoomLimits = false;
        }

        /// <summary>
        /// Resets both axes to the zoom limits; double-click calls this too.
        /// </summary>
        public void ZoomToLimits()
        {
            lock (this.lockObject)
            {
                this.Chart.BeginUpdate();
                this.Chart.ViewXY.YAxes[0].SetRange(this.MinZoomY, this.MaxZoomY);
                this.Chart.ViewXY.XAxes[0].SetRange(this.MinZoomX, this.MaxZoomX);
                this.Chart.EndUpdate();
            }
        }

        public void SetSensorPixels(int x, int y)
        {
            this.sensorX = x;
            this.sensorY = y;
        }

        /// <summary>
        /// With auto-fit on, the left axis is refitted at an update interval of 1000. Turning it
        /// off shows the validation lines again when they are in use and restores the fixed zoom
        /// window.
        /// </summary>
        public void SetAutoFitY(bool autoFitY)
        {
            lock (this.lockObject)
            {
                var view = this.Chart.ViewXY;
                view.ZoomPanOptions.AutoYFit.Enabled = autoFitY;
                view.ZoomPanOptions.AutoYFit.UpdateInterval = 1000;

                if (autoFitY)
                {
                    if (UseValidationLimits)
                    {
                        // The setter takes lockObject again; this does not block because the
                        // thread already holds it.
                        ValidationLimitsVisible = false;
                    }
                }
                else
                {
                    if (UseValidationLimits)
                    {
                        ValidationLimitsVisible = true;
                    }

                    this.Chart.BeginUpdate();
                    view.YAxes[0].SetRange(this.MinZoomY, this.MaxZoomY);
                    view.XAxes[0].SetRange(this.MinZoomX, this.MaxZoomX);
                    this.Chart.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Copies the caller's list so it can be reused. While an earlier cloud is still waiting to
        /// be drawn, new clouds and null are dropped.
        /// </summary>
        public void CopyPoints(IList<Point> points)
        {
            if (this.redraw) return;
            if (points == null) return;

            lock (this.lockObject)
            {
                this.zPoints = points.ToList();
                this.redraw = true;
            }
        }

        /// <summary>
        /// Copies both arrays so the caller may reuse its buffers, then queues the line for
        /// UpdateGraph without touching the chart. Negative and out-of-range layer ids are logged
        /// and dropped.
        /// </summary>
        public void CopyLinePoints(int layerId, float[] zValues, float[] intensityValues, int lineLength, double xStep, Header header)
        {
            if (layerId < 0 || layerId > this.layersPoints)
            {
                log.Error($"View: layer id {layerId} out of bonds.");
                return;
            }

            var zData = new float[zValues.Length];
            zValues.CopyTo(zData, 0);
            var intensityData = new float[zValues.Length];
            intensityValues.CopyTo(intensityData, 0);

            this.zPointsBuffer.Enqueue(new ScanLine(layerId, zData, intensityData, lineLength, xStep));
            // Keeps at most 1000 queued lines by dropping the oldest one after each enqueue past
            // that count.
            if (this.zPointsBuffer.Count > 1000) this.zPointsBuffer.TryDequeue(out ScanLine _);

            this.updateGraph = true;
        }

        /// <summary>
        /// Draws pending data. Scan lines take precedence, so when both flags are set a waiting
        /// cloud is drawn on a later call. Mode switches go through SetTopSurfaceVisibility.
        /// </summary>
        public void UpdateGraph()
        {
            if (this.redraw || this.updateGraph)
            {
                lock (this.lockObject)
                {
                    this.Chart.BeginUpdate();
                    var view = this.Chart.ViewXY;
                    if (this.updateGraph)
                    {
                        // Switches from cloud display to per-layer display only when the cloud is
                        // currently shown.
                        if (this.scatterSeries.Visible)
                        {
                            SetTopSurfaceVisibility(true);
                        }

                        // Drains the queue; a later line for the same layer replaces an earlier
                        // one, so only the newest line per layer is drawn.
                        while (this.zPointsBuffer.Any())
                        {
                            this.zPointsBuffer.TryDequeue(out ScanLine data);
                            if (data == null) continue;
                            if (data.Layer >= this.layers) continue;
                            this.zPointsTmp[data.Layer] = data;
                        }

                        // Redraws every layer held in zPointsTmp, not only those updated in this
                        // call.
                        DisplayScanHeightPoints();
                        if (this.IsIntensity) DisplayScanIntensityPoints();

                        this.updateGraph = false;
                    }
                    else if (this.redraw)
                    {
                        // Switches to cloud display only when the first layer series is currently
                        // shown.
                        if (view.PointLineSeries[0].Visible)
                        {
                            SetTopSurfaceVisibility(false);
                        }

                        if (this.IsIntensity) DisplayPointCloudIntensityPoints(this.zPoints);
                        DisplayPointCloudHeightPoints(this.zPoints);

                        this.redraw = false;
                    }
                    this.Chart.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Stores the limits even before the chart exists, so CreateChart can pick them up. Palette
        /// and zoom are not rebuilt here; UpdateZoom does that.
        /// </summary>
        public void SetBandLimits(double minZ, double maxZ)
        {
            this.bandTop = minZ;
            this.bandBottom = maxZ;
            this.VisibleYMin = minZ;
            this.VisibleYMax = maxZ;

            if (this.Chart == null) return;

            lock (this.lockObject)
            {
                this.Chart.BeginUpdate();
                this.validationBand1.ValueEnd = minZ;
                this.validationBand2.ValueBegin = maxZ;
                this.Chart.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the palette from the current band limits when it is in use, then resets both
        /// axes to the zoom limits.
        /// </summary>
        public void UpdateZoom()
        {
            if (this.Chart == null) return;

            if (UsePalette)
            {
                ValueRangeChanged();
            }

            ZoomToLimits();
        }

        /// <summary>
        /// Every chart message is written to the trace; those whose severity converts to an integer
        /// above 30 are also logged as errors.
        /// </summary>
        private void Chart_ChartMessage(ChartMessageInfo info)
        {
            string message = StringTableLoader.GetString(22136) + info.MessageSeverity.ToString() + StringTableLoader.GetString(22042) + info.Description + StringTableLoader.GetString(22042) + info.Details;
            Trace.WriteLine(message);
            if ((int)info.MessageSeverity > 30)
            {
                log.Error(message);
            }
        }

        /// <summary>
        /// Clamps each end of a new range on its own. Example: limits 0..11000 and new range
        /// 500..12000 give 500..11000 and a SetRange call. A range already inside the limits is
        /// left alone. If SetRange raises RangeChanged again, that range is within limits and
        /// causes no further call.
        /// </summary>
        private void LimitAxisRange(double minLimit, double maxLimit, double newMin, double newMax, AxisBase axis, ref bool limitsApplied, bool updateVisibleY)
        {
            double min = newMin;
            double max = newMax;
            bool limitsChanged = false;

            if (newMin < minLimit)
            {
                min = minLimit;
                limitsChanged = true;
            }

            if (newMax > maxLimit)
            {
                max = maxLimit;
                limitsChanged = true;
            }

            // For the Y axis the clamped range is recorded and the event raised on every change,
            // even when nothing was clamped.
            if (updateVisibleY)
            {
                VisibleYMin = min;
                VisibleYMax = max;
                RangeChangedEvent?.Invoke();
            }

            if (!limitsChanged) return;

            limitsApplied = true;

            axis.SetRange(min, max);
        }

        /// <summary>
        /// Holds the X axis between 0 and MaxZoomX.
        /// </summary>
        private void HeightAdjustmentView_XRangeChanged(object sender, RangeChangedEventArgs e)
        {
            bool limitsApplied = false;
            LimitAxisRange(this.MinZoomX, this.MaxZoomX, e.NewMin, e.NewMax, (AxisBase)sender, ref limitsApplied, false);
        }

        /// <summary>
        /// Holds the left Y axis between MinZoomY and MaxZoomY and publishes the visible Y range.
        /// </summary>
        private void HeightAdjustmentView_YRangeChanged(object sender, RangeChangedEventArgs e)
        {
            bool limitsApplied = false;
            LimitAxisRange(this.MinZoomY, this.MaxZoomY, e.NewMin, e.NewMax, (AxisBase)sender, ref limitsApplied, true);
        }

        private void LightningChartUltimate1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ZoomToLimits();
        }

        /// <summary>
        /// Handles legend checkbox clicks by matching series title text. The "Validation high"
        /// entry toggles both lines, because only the first validation series is listed. A
        /// PointLineSeries whose title contains the intensity-image text reports false when none of
        /// the series from index layersPoints for layers entries is visible.
        /// </summary>
        private void LegendBox1_CheckBoxStateChanged(object sender, CheckBoxStateChangedEventArgs e)
        {
            lock (this.lockObject)
            {
                this.Chart.BeginUpdate();
                var series = e.Series;
                var fpls = series as FreeformPointLineSeries;
                if (fpls != null)
                {
                    switch (fpls.Title?.Text)
                    {
                        case "Validation high":
                            this.validationSeries1.Visible = e.IsChecked;
                            this.validationSeries2.Visible = e.IsChecked;
                            break;
                        case "Intensity image":
                            IntensityChangedEvent?.Invoke(fpls.Visible);
                            break;
                    }
                }
                else
                {
                    var pls = series as PointLineSeries;
                    if (pls?.Title != null && pls.Title.Text.Contains("Intensity image"))
                    {
                        bool anyClouds = false;
                        for (int i = this.layersPoints; i < this.layersPoints + this.layers; i++)
                        {
                            anyClouds |= this.Chart.ViewXY.PointLineSeries[i].Visible;
                        }
                        if (!anyClouds) IntensityChangedEvent?.Invoke(false);
                    }
                }
                this.Chart.EndUpdate();
            }
        }

        /// <summary>
        /// Height series for layer i on the left axis, coloured by index and kept out of the legend
        /// until DisplayScanHeightPoints gives it points.
        /// </summary>
        private PointLineSeries CreateTopSurfaceOnePoint(int i)
        {
            PointLineSeries result = new PointLineSeries(this.Chart.ViewXY, this.Chart.ViewXY.XAxes[0], this.Chart.ViewXY.YAxes[0])
            {
                Title = new SeriesTitle { Text = $"Surface {i + 1}" },
                PointsVisible = true,
                LineVisible = false,
                AssignXAxisIndex = 0,
                AssignYAxisIndex = 0,
                ShowInLegendBox = false,
                IndividualPointColoring = PointColoringTarget.PointFillColor,
                PointStyle = new PointShapeStyle
                {
                    Height = 2,
                    Width = 2,
                    Color1 = TopPointColor(i),
                    BorderColor = Colors.Transparent,
                    GradientFill = GradientFillPoint.None,
                    BorderWidth = 0,
                    Shape = Shape.FillCircle
                }
            };
            return result;
        }

        /// <summary>
        /// Intensity series for layer i on the right axis, with the paler colour of the same index.
        /// </summary>
        private PointLineSeries CreateBottomSurfaceOnePoint(int i)
        {
            PointLineSeries result = new PointLineSeries(this.Chart.ViewXY, this.Chart.ViewXY.XAxes[0], this.Chart.ViewXY.YAxes[0])
            {
                Title = new SeriesTitle { Text = $"Intensity {i + 1}" },
                PointsVisible = true,
                LineVisible = false,
                AssignXAxisIndex = 0,
                AssignYAxisIndex = 1,
                ShowInLegendBox = false,
                IndividualPointColoring = PointColoringTarget.PointFillColor,
                PointStyle = new PointShapeStyle
                {
                    Height = 2,
                    Width = 2,
                    Color1 = BottomPointColor(i),
                    BorderColor = Colors.Transparent,
                    GradientFill = GradientFillPoint.None,
                    BorderWidth = 0,
                    Shape = Shape.FillCircle
                }
            };
            return result;
        }

        /// <summary>
        /// Builds a five-step palette evenly spaced over the scaled band limits. Example: scaled
        /// limits 0 and 400 give blue at 0, cyan at 100, lime at 200, yellow at 300 and red at 400.
        /// A new palette object is assigned to the left axis each time.
        /// </summary>
        private void ValueRangeChanged()
        {
            double xMin = this.measureUnitConverter.ScaleToFine(bandTop);
            double xMax = this.measureUnitConverter.ScaleToFine(bandBottom);

            this.valueRangePalette = new ValueRangePalette();
            this.valueRangePalette.Steps.Clear();
            this.valueRangePalette.Steps.Add(new PaletteStep(this.valueRangePalette, Colors.Blue, xMin));
            this.valueRangePalette.Steps.Add(new PaletteStep(this.valueRangePalette, Colors.Cyan, (3 * xMin + xMax) / 4));
            this.valueRangePalette.Steps.Add(new PaletteStep(this.valueRangePalette, Colors.Lime, (2 * xMin + 2 * xMax) / 4));
            this.valueRangePalette.Steps.Add(new PaletteStep(this.valueRangePalette, Colors.Yellow, (1 * xMin + 3 * xMax) / 4));
            this.valueRangePalette.Steps.Add(new PaletteStep(this.valueRangePalette, Colors.Red, xMax));
            this.Chart.ViewXY.YAxes[0].PaletteSeries = new PointLineSeries { ValueRangePalette = this.valueRangePalette };
        }

        /// <summary>
        /// Colours for indexes 0 to 9; any other index gets white. Layer mode uses at most indexes
        /// 0 to 8.
        /// </summary>
        private static Color TopPointColor(int i)
        {
            switch (i)
            {
                case 0: return Colors.Blue;
                case 1: return Colors.Red;
                case 2: return Colors.Green;
                case 3: return Colors.Chocolate;
                case 4: return Colors.Magenta;
                case 5: return Colors.Gold;
                case 6: return Colors.Black;
                case 7: return Colors.DeepSkyBlue;
                case 8: return Colors.Orange;
                case 9: return Colors.LawnGreen;
                default: return Colors.White;
            }
        }

        private static Color BottomPointColor(int i)
        {
            switch (i)
            {
                case 0: return Colors.LightSkyBlue;
                case 1: return Colors.HotPink;
                case 2: return Colors.Chartreuse;
                case 3: return Colors.LightSalmon;
                case 4: return Colors.LightCoral;
                case 5: return Colors.Khaki;
                case 6: return Colors.LightGray;
                case 7: return Colors.LightBlue;
                case 8: return Colors.Moccasin;
                case 9: return Colors.YellowGreen;
                default: return Colors.White;
            }
        }

        /// <summary>
        /// Displays point cloud.
        /// </summary>
        private void DisplayPointCloudHeightPoints(IList<Point> zPoints)
        {
            // Axis titles are reset to the current unit label on every cloud draw.
            var xAxisTitle = this.Chart.ViewXY.XAxes[0].Title;
            xAxisTitle.Text = $"Height of points[{this.measureUnitConverter.GetUnitLabel()}]";
            var yAxisTitle = this.Chart.ViewXY.YAxes[0].Title;
            yAxisTitle.Text = $"Z[{this.measureUnitConverter.GetUnitLabel()}]";

            this.scatterSeries.Clear();

            // An empty or null cloud leaves the scatter series cleared, sets the graph background
            // to a default Color and the average to NaN; the next non-empty cloud restores the
            // white background.
            if (zPoints == null || zPoints.Count <= 0)
            {
                this.Chart.ViewXY.GraphBackground.Color = new Color();
                this.AverageZLevelLine = double.NaN;
                return;
            }
            if (this.Chart.ViewXY.GraphBackground.Color != Colors.White)
            {
                this.Chart.ViewXY.GraphBackground.Color = Colors.White;
            }

            var seriesPoints = zPoints.Select(PointToSeriesPoint).ToList();
            // The average is taken on unscaled Y values, scaled for the palette lookup, and scaled
            // before it is stored.
            this.AverageZLevelLine = zPoints.Average(p => p.Y);
            if (UsePalette)
            {
                Color color = new Color();
                // When the scaled average falls outside the palette range, the band gets a default
                // Color.
                bool found = this.valueRangePalette.GetColorByValue(measureUnitConverter.ScaleToFine(this.AverageZLevelLine), ref color);
                this.averageBand.Fill.Color = found ? color : new Color();
                this.averageBand.BorderColor = this.averageBand.Fill.Color;
            }
            // Stores the scaled average, which moves the average band through the property setter.
            this.AverageZLevelLine = measureUnitConverter.ScaleToFine(this.AverageZLevelLine);

            if (this.scatterSeries != null)
            {
                this.scatterSeries.Points = seriesPoints.ToArray();
                this.scatterSeries.IncludeInAutoFit = true;
            }
        }

        /// <summary>
        /// Scales both coordinates; the point colour comes from the palette for the scaled Y when
        /// the palette is in use and the value falls in its range, and is black otherwise.
        /// </summary>
        private SeriesPoint PointToSeriesPoint(Point point)
        {
            Color color = new Color();
            return new SeriesPoint(
                this.measureUnitConverter.ScaleToFine(point.X),
                this.measureUnitConverter.ScaleToFine(point.Y),
                UsePalette && this.valueRangePalette.GetColorByValue(this.measureUnitConverter.ScaleToFine(point.Y), ref color) ? color : Colors.Black);
        }

        /// <summary>
        /// Plots each point's intensity against its scaled X. Values outside the range 0.01 to
        /// 9999998 are drawn as 0, so every input point keeps a slot. The validation lines are then
        /// redrawn only when they are visible and do not already end at the current X maximum.
        /// </summary>
        private void DisplayPointCloudIntensityPoints(IList<Point> points)
        {
            if (!this.IsIntensity) return;

            var intensityPointsLineSeries = this.intensitySeries;
            intensityPointsLineSeries.Clear();

            // SeriesPoint is a struct, so the array holds default values and its fields can be set
            // in place.
            var spArray = new SeriesPoint[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                spArray[i].X = this.measureUnitConverter.ScaleToFine(points[i].X);
                if (points[i].Intensity < 9999998f && points[i].Intensity > 0.01)
                {
                    spArray[i].Y = points[i].Intensity;
                }
                else
                {
                    spArray[i].Y = 0;
                }
            }

            this.intensitySeries.Points = spArray;
            this.intensitySeries.IncludeInAutoFit = false;

            if (!ValidationLimitsVisible || this.validationSeries1 == null) return;

            int max = (int)this.Chart.ViewXY.XAxes[0].Maximum;
            // The second point of the upper validation line holds its right end, so a match with
            // the axis maximum means the lines are current.
            if (this.validationSeries1.Points.Length != 0 && (int)this.validationSeries1.Points[1].X == max) return;

            // Half-gap between the lines: 100 unscaled units when LimitCenter is zero, else 200.
            // For example, with LimitCenter 0 and an identity scale the lines sit at +100 and
            // -100.
            double limitOffset = this.measureUnitConverter.ScaleToFine(this.LimitCenter == 0 ? 100 : 200);
            this.validationSeries1.Clear();
            this.validationSeries2.Clear();
            this.validationSeries1.AddPoints(new[] { new SeriesPoint(0, this.LimitCenter + limitOffset), new SeriesPoint(max, this.LimitCenter + limitOffset) }, false);
            this.validationSeries2.AddPoints(new[] { new SeriesPoint(0, this.LimitCenter - limitOffset), new SeriesPoint(max, this.LimitCenter - limitOffset) }, false);
        }

        /// <summary>
        /// true selects per-layer display: height series shown, intensity series shown only with
        /// IsIntensity, and the scatter, bands and cloud intensity hidden. false does the reverse.
        /// Legend entries are only switched off here; the display methods switch them on when data
        /// arrives.
        /// </summary>
        private void SetTopSurfaceVisibility(bool visible)
        {
            var seriesCollection = this.Chart.ViewXY;
            for (int i = 0; i < this.layersPoints; i++)
            {
                var series = seriesCollection.PointLineSeries[i];
                series.Visible = visible;
                if (!visible) series.ShowInLegendBox = false;
            }
            for (int i = this.layersPoints; i < 2 * this.layersPoints; i++)
            {
                seriesCollection.PointLineSeries[i].Visible = visible && this.IsIntensity;
                if (!visible || !this.IsIntensity)
                {
                    seriesCollection.PointLineSeries[i].ShowInLegendBox = false;
                }
            }

            this.scatterSeries.Visible = !visible;
            this.scatterSeries.ShowInLegendBox = !visible;

            foreach (var band in seriesCollection.Bands)
            {
                band.Visible = !visible;
            }
            this.averageBand.ShowInLegendBox = !visible;
            this.intensitySeries.Visible = !visible && this.IsIntensity;
            this.intensitySeries.ShowInLegendBox = !visible && this.IsIntensity;
        }

        /// <summary>
        /// Displays scan height points.
        /// </summary>
        private void DisplayScanHeightPoints()
        {
            // Writes each cached layer's heights into the series with the same index, with X =
            // index times XStep, scaled.
            var view = this.Chart.ViewXY;

            // Iterates only the layers present in zPointsTmp, so gaps in the keys are skipped.
            foreach (int s in this.zPointsTmp.Keys)
            {
                var series = view.PointLineSeries[s];
                series.Clear();
                var pointColor = TopPointColor(s);

                var points = new SeriesPoint[this.zPointsTmp[s].Length];
                bool empty = true;
                for (int i = 0; i < this.zPointsTmp[s].Length; i++)
                {
                    // Heights at or above 9999998 are skipped; their slots keep the default (0, 0)
                    // point.
                    if (this.zPointsTmp[s].ZData[i] >= 9999998f)
                    {
                        continue;
                    }

                    points[i].X = this.measureUnitConverter.ScaleToFine(this.zPointsTmp[s].XStep * i);
                    points[i].Y = this.zPointsTmp[s].ZData[i];
                    points[i].PointColor = pointColor;
                    empty = false;
                }

                // A line with no valid heights leaves its series cleared and keeps its previous
                // title and legend state.
                if (empty)
                {
                    continue;
                }

                this.Chart.ViewXY.PointLineSeries[s].Points = points;
                this.Chart.ViewXY.PointLineSeries[s].IncludeInAutoFit = true;
                this.Chart.ViewXY.PointLineSeries[s].ShowInLegendBox = true;
                // The title combines the type string passed to ResetSurfaces with the layer id.
                this.Chart.ViewXY.PointLineSeries[s].Title = new SeriesTitle { Text = $"{this.header}, SURF: [{s}]" };
            }
        }

        private void DisplayScanIntensityPoints()
        {
            // Like the height pass, but writes to the series offset by layersPoints and plots
            // intensities on the right axis. Values below 0.01 or at or above 9999998 are skipped.
            var view = this.Chart.ViewXY;

            foreach (int s in this.zPointsTmp.Keys)
            {
                var series = view.PointLineSeries[s + this.layersPoints];
                series.Clear();
                var pointColor = BottomPointColor(s);

                var points = new SeriesPoint[this.zPointsTmp[s].Length];
                bool empty = true;
                for (int i = 0; i < this.zPointsTmp[s].Length; i++)
                {
                    float intensity = this.zPointsTmp[s].Intensity[i];
                    if (intensity >= 9999998f || intensity < 0.01)
                    {
                        continue;
                    }

                    points[i].X = this.measureUnitConverter.ScaleToFine(this.zPointsTmp[s].XStep * i);
                    points[i].Y = intensity;
                    points[i].PointColor = pointColor;
                    empty = false;
                }

                // The legend entry is shown only when the line has at least one valid intensity.
                this.Chart.ViewXY.PointLineSeries[s + this.layersPoints].ShowInLegendBox = !empty;

                if (empty)
                {
                    continue;
                }

                this.Chart.ViewXY.PointLineSeries[s + this.layersPoints].Points = points;
                this.Chart.ViewXY.PointLineSeries[s + this.layersPoints].IncludeInAutoFit = true;
                this.Chart.ViewXY.PointLineSeries[s + this.layersPoints].Title = new SeriesTitle { Text = $"{this.header}, INTEN: [{s}]" };
            }
        }
        /// <summary>
        /// Stores the layer count and type header even without a chart, so later lines are filtered
        /// and titled with them. Then clears all per-layer series and cached lines and hides the
        /// legend entries until new data is drawn.
        /// </summary>
        public void ResetSurfaces(int layers, string type)
        {
            this.layers = layers;
            this.header = type;

            if (this.Chart == null) return;

            lock (this.lockObject)
            {
                this.Chart.BeginUpdate();
                var seriesCollection = this.Chart.ViewXY;
                foreach (PointLineSeries pls in seriesCollection.PointLineSeries)
                {
                    pls.Clear();
                }

                for (int i = 0; i < zPointsTmp.Count; i++)
                {
                    zPointsTmp[i] = null;
                }
                zPointsTmp.Clear();

                foreach (PointLineSeries pls in seriesCollection.PointLineSeries)
                {
                    pls.ShowInLegendBox = false;
                }

                this.intensitySeries.ShowInLegendBox = false;
                this.scatterSeries.ShowInLegendBox = false;
                this.averageBand.ShowInLegendBox = false;

                this.Chart.EndUpdate();
            }

            log.Debug("View: Height Adjustment view has been reset.");
        }

        /// <summary>
        /// Immutable copy of one queued scan line. Length bounds the display loops, and X for
        /// sample i is XStep times i before scaling; for example XStep 2.5 and i 4 give 10.
        /// </summary>
        private class ScanLine
        {
            public readonly int Layer;
            public readonly float[] ZData;
            public readonly float[] Intensity;
            public readonly int Length;
            public readonly double XStep;

            public ScanLine(int layer, float[] zData, float[] intensity, int length, double xStep)
            {
                Layer = layer;
                ZData = zData;
                Intensity = intensity;
                Length = length;
                XStep = xStep;
            }
        }
    }
}
