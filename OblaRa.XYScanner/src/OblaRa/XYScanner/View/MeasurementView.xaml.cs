/*
 * Hosts the live measurement screen: a camera preview image, a point-cloud profile chart, a height
 * histogram, an intensity histogram and a 3D pie of measurement time. The constructor builds all
 * charts and starts two dispatcher timers that poll the assigned scanner. The fast timer copies
 * its preview buffer into the bitmap, and the slow timer redraws the profile, feeds the histograms
 * and updates the pie. Both timers return at once until `scanner` is set. Histogram counts
 * accumulate across profiles until `ClearHistogram` flags a reset. The remaining handlers manage
 * the measurement-name box, panel sizing and forwarding of point data to the preview cloud.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewPie3D;
using Arction.Wpf.Charting.Views.ViewXY;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View.Converters;
using JalteVia.View;
using NLog;
using Point = OblaRa.FsApiNet.Model.FsApi.Point;
using Header = OblaRa.FsApiNet.Model.FsApi.Header;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// MeasurementView.xaml 的互動邏輯
    /// </summary>
    public partial class MeasurementView : UserControl, IView
    {
        public string Header => "MEASUREMENT";
        public event VisibilityChangedHandler VisibilityChanged;

        public bool Resizable
        {
            get { return _resizable; }
            set { _resizable = value; }
        }

        public PreviewPointCloud PreviewPointCloud
        {
            get { return _previewPointCloud; }
            set { _previewPointCloud = value; }
        }

        private bool _resizable;
        /// <summary>
        /// Height range used by the profile chart axis and the height histogram bins; only
        /// `SetYOffset` writes both bounds together.
        /// </summary>
        public double MaxZRange = 0;
        public double MinZRange = 0;
        private PreviewPointCloud _previewPointCloud;
        internal ScanChartController renderer;
        internal Scanner scanner;
        private readonly LightningChartUltimate _chart;
        private readonly MicrometerToUnitConverter _microToUnit = new MicrometerToUnitConverter();
        private LightningChartUltimate _chartTime;
        private LightningChartUltimate _chartHistogram;
        private LightningChartUltimate _chartIntensityHistogram;
        private PieSlice _pieBad;
        private PieSlice _pieTheory;
        private PieSlice _pieGood;
        /// <summary>
        /// Starts true so the first profile zeroes every bar; `UpdateHistogram` clears it and
        /// `ClearHistogram` sets it again, so counts otherwise keep adding up across profiles.
        /// </summary>
        private bool _clearHistogram = true;
        /// <summary>
        /// Set by `Nametb_OnLoaded` so the next `Nametb_GotFocus` call explicitly focuses the name
        /// box once.
        /// </summary>
        private bool _isNameTextBoxClick;
        /// <summary>
        /// Added to each scaled height before binning; `SetYOffset` is the only writer and always
        /// sets it to zero.
        /// </summary>
        private double _zOffset;

        private static Logger Log => AppServices.Logger;

        public MeasurementView()
        {
            renderer = new ScanChartController();

            InitializeComponent();
            // Runs while `_chart` is still null, so it only stores the range;
            // `InitializeChartHistogram` below reads it for the height axis, giving 0 to 3200.
            SetYOffset(0, 3200);

            _chart = renderer.CreateMainChart();
            PreviewPointCloud = new PreviewPointCloud(true);
            PreviewPointCloud.AddDataToChart(_chart, 0, 3000);

            Grid.SetRow(_chart, 0);
            Grid.SetColumn(_chart, 0);
            GridProfileGraph.Children.Add(_chart);

            InitializeChartHistogram();
            Grid.SetRow(_chartHistogram, 1);
            Grid.SetColumn(_chartHistogram, 0);
            Grid3DGraph.Children.Add(_chartHistogram);

            InitializeChartIntensityHistogram();
            Grid.SetRow(_chartIntensityHistogram, 1);
            Grid.SetColumn(_chartIntensityHistogram, 0);
            GridIntensityGraph.Children.Add(_chartIntensityHistogram);

            InitializeChartTime();
            Grid.SetRow(_chartTime, 1);
            Grid.SetColumn(_chartTime, 0);
            GridTime.Children.Add(_chartTime);

            // The bitmap size comes from the scanner's static preview dimensions, so
            // `scanner.Buffer` is expected to match them when copied in.
            var bitmap = BitmapFactory.New(Scanner.PreviewXSize, Scanner.PreviewYSize);
            ImageControl.Source = bitmap;
            // Every 10 ms the preview image is refreshed, but only when the scanner reports a new
            // frame.
            var timer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 0, 10)};
            timer.Tick += delegate
            {               
                if (scanner == null)
                    return;

                if (!scanner.BitmapUpdated)
                    return;
                // While the 3D view is maximized `BitmapUpdated` stays true, so the first tick
                // after it is restored copies the latest frame.
                if(AppServices.Settings.Is3DViewMaximized)
                   return;

                // The flag is cleared before the copy, so a frame flagged during the copy is
                // picked up on a later tick rather than lost.
                scanner.BitmapUpdated = false;
                using (bitmap.GetBitmapContext())
                {
                    bitmap.FromByteArray(scanner.Buffer);
                }
            };
            timer.Start();

            // Once a scanner is assigned, the first five 125 ms ticks are skipped, delaying chart
            // work by about 625 ms.
            var countdown = 5;
            var timer2nd = new DispatcherTimer {Interval = new TimeSpan(0, 0, 0, 0, 125)};
            timer2nd.Tick += delegate
            {
                if (scanner == null)
                    return;
                if (countdown > 0)
                {
                    countdown--;
                    return;
                }

                var process = scanner.LastProfile;
                if (process != null && scanner.LastProfileUpdated)                    
                {
                    // The profile chart refreshes even when the 3D view is maximized; the profile
                    // and its flag are only consumed when the histograms are also fed.
                    UpdateChart();
                    if (!AppServices.Settings.Is3DViewMaximized)
                    {
                        UpdateHistogram(scanner.LastProfile);
                        scanner.LastProfile = null;
                        scanner.LastProfileUpdated = false;
                    }
                }
                _chartTime.BeginUpdate();

                // Saving mode applies only for a percentage strictly between 0.1 and 99.9; for
                // example 30 gives green 30 and purple 70 with gray 0. Otherwise green is 0, gray
                // shows the remaining amount and purple the elapsed amount.
                var timeSaving = scanner.MeasurementSavingPercentage > 0.1 && scanner.MeasurementSavingPercentage < 99.9;
                if (timeSaving)
                {
                    _pieGood.Value = scanner.MeasurementSavingPercentage;
                    _pieTheory.Value = 0;
                    _pieBad.Value = 100 - scanner.MeasurementSavingPercentage;
                }
                else
                {
                    _pieGood.Value = 0;
                    _pieTheory.Value = scanner.MeasurementRemained;
                    _pieBad.Value = scanner.MeasurementElapsed;
                }

                if (AppServices.Image != null)
                    AppServices.Image.IsTimeSaving = timeSaving;
                var measureVm = AppServices.Scan;
                // The sync is requested as active whenever saving mode holds or any elapsed or
                // remaining measurement time is positive.
                measureVm?.ScheduleScanTimerSync(timeSaving || scanner.MeasurementElapsed > 0 ||
                                        scanner.MeasurementRemained > 0);

                _chartTime.EndUpdate();
            };
            timer2nd.Start();
        }


        /// <summary>
        /// Builds a horizontal bar chart of 21 single-value bars counting point intensities across
        /// the 0 to 255 range; its Y axis is hidden and mouse zooming and panning are off.
        /// </summary>
        private void InitializeChartIntensityHistogram()
        {
            _chartIntensityHistogram = new LightningChartUltimate
            {
                Margin = new Thickness(5, 5, 5, 0),
                ColorTheme = ColorTheme.LightGray
            };

            _chartIntensityHistogram.ChartBackground = new Fill
            {
                Color = (Color) FindResource("MaterialDesignBackground"),
                GradientFill = GradientFill.Solid
            };
            _chartIntensityHistogram.Background = (Brush) FindResource("HintAssist.BloomColor");
            _chartIntensityHistogram.FontFamily = new FontFamily("Lato");
            _chartIntensityHistogram.ChartName = "MeasurementViewZHistogram";
            _chartIntensityHistogram.Title = new ChartTitle { Text = "MeasurementViewZHistogram", MouseInteraction = false};
            _chartIntensityHistogram.Title.Color = (Color)FindResource("PrimaryHueLightBrush");

            // Chart messages are routed to the shared trace and error log handler below.
            _chartIntensityHistogram.ChartMessage += this.chartIntensityHistogram_ChartMessage;
            _chartIntensityHistogram.BeginUpdate();

            ViewXY viewXY = _chartIntensityHistogram.ViewXY;
            AxisX axisX = viewXY.XAxes[0];
            axisX.Title = new AxisXTitle() { Text = string.Empty, MouseInteraction = false, MoveByMouse = false };
            axisX.ValueType = AxisValueType.Number;
            axisX.ScrollMode = XAxisScrollMode.None;
            axisX.MouseScrolling = false;
            axisX.MouseInteraction = false;
            axisX.SetRange(0, 255);

            AxisY axisY = viewXY.YAxes[0];
            axisY.ValueType = AxisValueType.Number;
            axisY.MajorGrid.Pattern = LinePattern.Solid;
            axisY.Title = new AxisYTitle() { Text = string.Empty, MouseInteraction = false, MoveByMouse = false, Color = (Color)FindResource("PrimaryHueLightBrush") };
            axisY.Visible = false;
            axisY.MouseScrolling = false;
            axisY.MouseInteraction = false;
            axisY.SetRange(0, 100);

            viewXY.BarViewOptions.Grouping = BarsGrouping.Positive;
            viewXY.BarViewOptions.BarSpacing = 5;
            viewXY.BarViewOptions.Orientation = BarsOrientation.Horizontal;
            viewXY.ZoomPanOptions.LeftMouseButtonAction = MouseButtonAction.None;
            viewXY.ZoomPanOptions.RightMouseButtonAction = MouseButtonAction.None;
            viewXY.ZoomPanOptions.MouseWheelZooming = MouseWheelZooming.Disabled;
            viewXY.LegendBoxes[0].Visible = false;

            // With 255/21 ≈ 12.14 per bin, bars 0–3 (intensity below about 48.6) and 13–20 (about
            // 157.9 and up) are drawn in red, and the middle bars in blue.
            var histCount = 21;
            for (int i = 0; i < histCount; i++)
            {
                BarSeriesValue[] barValues = new BarSeriesValue[1];
                barValues[0].Value = 0;
                barValues[0].Location = i;

                viewXY.BarSeries.Add(new BarSeries(viewXY, axisX, axisY)
                {
                    Values = barValues,
                    Fill = { Color = i < 4 || i >= histCount-8 ? System.Windows.Media.Colors.MediumVioletRed : System.Windows.Media.Colors.Blue , GradientColor = System.Windows.Media.Colors.BlueViolet },
                    LabelStyle =
                    {
                        Angle = 0, HorizAlign = BarsTitleHorizontalAlign.Center, Outside = true
                    }
                });
            }

            _chartIntensityHistogram.EndUpdate();
        }

        /// <summary>
        /// Builds the 3D pie that shows measurement time and holds the three slices the slow timer
        /// rewrites.
        /// </summary>
        private void InitializeChartTime()
        {
            _chartTime = new LightningChartUltimate
            {
                Margin = new Thickness(5, 5, 5, 0),
                ColorTheme = ColorTheme.LightGray
            };

            _chartTime.ChartBackground = new Fill
            {
                Color = (Color) FindResource("Time.ChartBackground"),
                GradientFill = GradientFill.Solid
            };
            _chartTime.Background = (Brush) FindResource("Time.Background");
            _chartTime.ActiveView = ActiveView.ViewPie3D;
            _chartTime.ChartName = "MeasurementViewTime";
            _chartTime.Title.Text = string.Empty;
            _chartTime.Title.MouseInteraction = false;

            // Cylinder style and a 90° start angle fix where the first slice begins; the legend is
            // hidden because the slices have empty titles.
            _chartTime.ViewPie3D.Style = PieStyle3D.Cylinder;
            _chartTime.ViewPie3D.Rounding = 40;
            _chartTime.ViewPie3D.LegendBox3DPie.Visible = false;
            _chartTime.ViewPie3D.StartAngle = 90;

            _chartTime.ChartMessage += this.chartTime_ChartMessage;
            _chartTime.BeginUpdate();

            // All slices start at zero and are added to the pie view on creation, so later code
            // only changes their `Value`.
            _pieGood = new PieSlice(string.Empty, System.Windows.Media.Colors.Green, 0, _chartTime.ViewPie3D, true);
            _pieBad = new PieSlice(string.Empty, System.Windows.Media.Colors.Purple, 0, _chartTime.ViewPie3D, true);
            _pieTheory = new PieSlice(string.Empty, System.Windows.Media.Colors.DarkGray, 0, _chartTime.ViewPie3D, true);

            _chartTime.EndUpdate();
        }

        /// <summary>
        /// Builds a vertical bar chart of 21 height bins whose value axis spans `MinZRange` to
        /// `MaxZRange`; the bottom margin is larger than in the other charts.
        /// </summary>
        private void InitializeChartHistogram()
        {
            _chartHistogram = new LightningChartUltimate
            {
                Margin = new Thickness(5, 5, 5, 35),
                ColorTheme = ColorTheme.LightGray
            };

            _chartHistogram.ChartBackground = new Fill
            {
                Color = (Color) FindResource("MaterialDesignBackground"),
                GradientFill = GradientFill.Solid
            };
            _chartHistogram.Background = (Brush) FindResource("WindowBackgroundBrush");
            _chartHistogram.FontFamily = new FontFamily("Lato");
            _chartHistogram.ChartName = "MeasurementViewHeightHistogram";
            _chartHistogram.Title.Text = "Height";
            _chartHistogram.Title.MouseInteraction = false;
            _chartHistogram.Title.Color = (Color)FindResource("PrimaryHueLightBrush");

            _chartHistogram.ChartMessage += this.chartHistogram_ChartMessage;
            _chartHistogram.BeginUpdate();

            ViewXY viewXY = _chartHistogram.ViewXY;
            AxisX axisX = viewXY.XAxes[0];
            axisX.Title = new AxisXTitle() { Text = string.Empty, MouseInteraction = false, MoveByMouse = false };
            axisX.ValueType = AxisValueType.Number;
            axisX.ScrollMode = XAxisScrollMode.None;
            axisX.Visible = false;
            axisX.MouseScrolling = false;
            axisX.MouseInteraction = false;
            axisX.SetRange(0, 1000);

            AxisY axisY = viewXY.YAxes[0];
            axisY.ValueType = AxisValueType.Number;
            // The axis title includes the unit label from the converter so it matches the scaled
            // heights counted in `UpdateHistogram`.
            axisY.Title = new AxisYTitle() { Text = "Height (" + _microToUnit.GetUnitLabel() + ")", MouseInteraction = false, MoveByMouse = false };
            axisY.MajorGrid.Pattern = LinePattern.Solid;
            axisY.Title.Color = (Color)FindResource("PrimaryHueLightBrush");
            axisY.MouseScrolling = false;
            axisY.MouseInteraction = false;
            axisY.SetRange(MinZRange, MaxZRange);

            viewXY.BarViewOptions.Grouping = BarsGrouping.Positive;
            viewXY.BarViewOptions.BarSpacing = 5;
            viewXY.BarViewOptions.Orientation = BarsOrientation.Vertical;
            viewXY.ZoomPanOptions.LeftMouseButtonAction = MouseButtonAction.None;
            viewXY.ZoomPanOptions.RightMouseButtonAction = MouseButtonAction.None;
            viewXY.ZoomPanOptions.MouseWheelZooming = MouseWheelZooming.Disabled;
            viewXY.LegendBoxes[0].Visible = false;

            var histCount = 21;
            for (int i = 0; i < histCount; i++)
            {
                BarSeriesValue[] barValues = new BarSeriesValue[1];
                barValues[0].Value = 0;
                barValues[0].Location = i;
                // Each bin gets a color from the color map by index over 0..21, so bar colors
                // follow bin position.
                var barColor = ColorMap.ValueToColor(i, 0, histCount);
                viewXY.BarSeries.Add(new BarSeries(viewXY, axisX, axisY)
                {
                    Values = barValues,
                    Fill = { Color = barColor.ToWpfColor(), GradientColor = System.Windows.Media.Colors.Black },
                    LabelStyle =
                    {
                        Angle = 0, HorizAlign = BarsTitleHorizontalAlign.Center, Outside = true
                    }
                });
            }

            _chartHistogram.EndUpdate();
        }

        /// <summary>
        /// Sets every bar in both histograms back to zero; called from `UpdateHistogram` when a
        /// reset is pending.
        /// </summary>
        private void ResetHistogramValues()
        {
            if (_chartHistogram == null)
                return;

            _chartHistogram.BeginUpdate();
            foreach (var series in _chartHistogram.ViewXY.BarSeries)
            {
                series.Values[0].Value = 0;
            }

            _chartHistogram.EndUpdate();
            _chartIntensityHistogram.BeginUpdate();
            foreach (var series in _chartIntensityHistogram.ViewXY.BarSeries)
            {
                series.Values[0].Value = 0;
            }

            _chartIntensityHistogram.EndUpdate();
        }

        /// <summary>
        /// Adds one profile's points to both histograms without clearing earlier counts unless a
        /// reset was requested. Each point's height is scaled, shifted by `_zOffset` and divided
        /// into 21 equal bins over the Z range. Its intensity goes into 21 bins over 0 to 255.
        /// Points outside either range are skipped.
        /// </summary>
        public void UpdateHistogram(List<Point> profile)
        {
            if (_chartHistogram == null)
                return;

            _chartHistogram.BeginUpdate();

            if (_clearHistogram)
            {
                ResetHistogramValues();
                _clearHistogram = false;
            }
            var zHistCount = _chartHistogram.ViewXY.BarSeries.Count;
            var intensityHistCount = _chartIntensityHistogram.ViewXY.BarSeries.Count;
            // Example with the constructor's range 0 to 3200: each height bin spans 3200/21 ≈
            // 152.4 units.
            var zRangeValue = (MaxZRange - MinZRange) / zHistCount;
            var intensityRangeValue = 255.0 / intensityHistCount;
            for (int i = 0; i < profile.Count; i++)
            {
                // A scaled height of 500 gives index (int)(500 / 152.4) = 3; the truncating cast
                // also turns values just below the minimum into 0.
                var zIndex = (int)((_microToUnit.ScaleToFine(profile[i].Y) + _zOffset - MinZRange) / zRangeValue);
                if (zIndex >= 0 && zIndex < zHistCount)
                {
                    // The index is mirrored, so index 3 increments bar 17 and the highest heights
                    // land in bar 0.
                    _chartHistogram.ViewXY.BarSeries[(zHistCount-1) - zIndex].Values[0].Value++;
                }
                // An intensity of 100 gives (int)(100 / 12.14) = 8, so bar 8 is incremented.
                var intensityIndex = (int)(profile[i].Intensity / intensityRangeValue);
                if (intensityIndex >= 0 && intensityIndex < intensityHistCount)
                {
                    _chartIntensityHistogram.ViewXY.BarSeries[intensityIndex].Values[0].Value++;
                }
            }

            // The count axis is refit to the new totals, then the value axis is set back to its
            // fixed range, which keeps the zoom-to-fit from shifting the height or intensity
            // scale.
            _chartHistogram.ViewXY.XAxes[0].SetRange(0, _chartHistogram.ViewXY.XAxes[0].Maximum);
            _chartHistogram.ViewXY.ZoomToFit();
            _chartHistogram.ViewXY.YAxes[0].SetRange(MinZRange, MaxZRange);
            _chartIntensityHistogram.ViewXY.YAxes[0].SetRange(0, _chartIntensityHistogram.ViewXY.YAxes[0].Maximum);
            _chartIntensityHistogram.ViewXY.ZoomToFit();
            _chartIntensityHistogram.ViewXY.XAxes[0].SetRange(0, 255);
            _chartHistogram.EndUpdate();
        }

        /// <summary>
        /// Only flags the reset; the bars are actually zeroed on the next `UpdateHistogram` call.
        /// </summary>
        public void ClearHistogram()
        {
            _clearHistogram = true;
        }

        /// <summary>
        /// Redraws the profile chart from the point cloud's current data; the slow timer calls it
        /// when a new profile arrives.
        /// </summary>
        public void UpdateChart()
        {
            _previewPointCloud.RefreshChart(_chart);
        }

        public void SetPixelSize(int size)
        {
            _previewPointCloud.SetPixelSize(size, _chart);
        }
        /// <summary>
        /// Resets the height offset and stores the new Z range, applying it to the profile chart's
        /// Y axis once that chart exists. The height histogram picks up the range on its next
        /// update.
        /// </summary>
        public void SetYOffset(double minZ, double maxZ)
        {
            _zOffset = 0.0;
            MinZRange = minZ;
            MaxZRange = maxZ;
            _chart?.ViewXY.YAxes[0].SetRange(MinZRange, MaxZRange);
        }

        /// <summary>
        /// Every chart message goes to the trace output; only those more severe than a warning are
        /// also written to the application log.
        /// </summary>
        private void chartIntensityHistogram_ChartMessage(ChartMessageInfo e)
        {
            string msg = "LightingChart Messaging " + e.MessageSeverity.ToString() + Environment.NewLine
                         + e.Description + Environment.NewLine
                         + e.Details;
            Trace.WriteLine(msg);
            if (e.MessageSeverity > ChartMessageSeverity.Warning)
            {
                Log.Error(msg);
            }
        }

        private void chartTime_ChartMessage(ChartMessageInfo e)
        {
            string msg = "LightingChart Messaging " + e.MessageSeverity.ToString() + Environment.NewLine
                         + e.Description + Environment.NewLine
                         + e.Details;
            Trace.WriteLine(msg);
            if (e.MessageSeverity > ChartMessageSeverity.Warning)
            {
                Log.Error(msg);
            }
        }

        private void chartHistogram_ChartMessage(ChartMessageInfo e)
        {
            string msg = "LightingChart Messaging " + e.MessageSeverity.ToString() + Environment.NewLine
                         + e.Description + Environment.NewLine
                         + e.Details;
            Trace.WriteLine(msg);
            if (e.MessageSeverity > ChartMessageSeverity.Warning)
            {
                Log.Error(msg);
            }
        }

        /// <summary>
        /// Besides forcing focus once after load, checks whether a non-empty measurement name is
        /// already in use and stores the result on the scan view model.
        /// </summary>
        private void Nametb_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_isNameTextBoxClick)
            {
                Nametb.Focus();
                _isNameTextBoxClick = false;
            }

            if (Nametb.Text.Equals(string.Empty))
                return;

            AppServices.Scan.MeasureExists = AppServices.Scan.MeasNameExists(Nametb.Text);
        }

        private void Nametb_OnLoaded(object sender, RoutedEventArgs e)
        {
            _isNameTextBoxClick = true;
            // Called with null arguments, which is possible because the method uses neither
            // argument; the flag set just above makes it call `Focus` on the name box.
            Nametb_GotFocus(null, null);

            var textBlock = sender as TextBlock;
            if (textBlock == null)
                return;

            // Only when the loaded element is bound to the shared scan view model does it refresh
            // the time left and switch the camera preview off.
            if (textBlock.DataContext.Equals(AppServices.Scan))
            {
                AppServices.Scan.UpdateScanningTimeLeft();

                if (AppServices.Measure.IsCameraPreviewEnabled)
                {
                    AppServices.Measure.IsCameraPreviewEnabled = false;
                }
            }
        }

        /// <summary>
        /// Rejects the whole typed text if it contains any character other than ASCII letters,
        /// digits or underscore; for example "a-b" is refused, while "a_b" passes.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9a-zA-Z_]+", RegexOptions.IgnoreCase);
            if (regex.IsMatch(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Marks only Space key presses as handled so they are not typed into the name; all other
        /// keys pass through.
        /// </summary>
        private void SpaceKeyDownHandler(object sender, KeyEventArgs e)
        {
            e.Handled = e.Key == Key.Space;
        }

        private void MainGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Tests the control's own `Visibility`, and queues the focus at Render priority so it
            // happens after the dispatcher has processed the pending layout work.
            if (Visibility == Visibility.Visible)
                Dispatcher?.BeginInvoke(new Action(() => Keyboard.Focus(Nametb)),
                    DispatcherPriority.Render);
        }

        /// <summary>
        /// Forces all three XY charts to redraw once their card has loaded; the time pie is not
        /// included.
        /// </summary>
        private void ChartsCard_Loaded(object sender, RoutedEventArgs e)
        {
            _chart.InvalidateVisual();
            _chartHistogram.InvalidateVisual();
            _chartIntensityHistogram.InvalidateVisual();
        }

        /// <summary>
        /// Delegates drawing the scan area on the profile chart to the chart controller, passing
        /// fixed values for its last two arguments.
        /// </summary>
        internal void DrawScan(Scanner scanner, Pilot.Recipe.Recipe recipes, ScannerRecipe measurementSequenceRecipe, bool isRelative)
        {
            renderer.DrawScanArea(_chart, scanner, recipes, measurementSequenceRecipe, isRelative, true, 0);
        }

        /// <summary>
        /// Clears the point cloud on the profile chart using the controller's current scroll offset
        /// and plot height, so both must reflect the chart's present layout.
        /// </summary>
        internal void ClearScanData()
        {
           PreviewPointCloud.ClearData(_chart, renderer.ScrollOffset, renderer.PlotHeight);
        }

        /// <summary>
        /// Expanded gives both the right panel's second row and the root's third column star
        /// sizing; collapsed returns the row to Auto and the column to 3*.
        /// </summary>
        internal void SetRightPanelExpanded(bool enable)
        {
            var g = new GridLengthConverter();
            if (enable)
            {
                GridRight.RowDefinitions[1].Height = (GridLength)g.ConvertFromString("*");
                GridRoot.ColumnDefinitions[2].Width = (GridLength)g.ConvertFromString("*");
            }
            else
            {
                GridRight.RowDefinitions[1].Height = (GridLength)g.ConvertFromString("Auto");
                GridRoot.ColumnDefinitions[2].Width = (GridLength)g.ConvertFromString("3*");
            }
        }

        /// <summary>
        /// Writes the same root column as `SetRightPanelExpanded`, so whichever of the two runs
        /// last decides its width: 3* in vertical mode, otherwise 2*.
        /// </summary>
        internal void SetInfoPanelWidth(bool verticalMode)
        {
            var g = new GridLengthConverter();
            if (verticalMode)
            {
                GridRoot.ColumnDefinitions[2].Width = (GridLength)g.ConvertFromString("3*");
            }
            else
            {
                GridRoot.ColumnDefinitions[2].Width = (GridLength)g.ConvertFromString("2*");
            }
        }

        /// <summary>
        /// Forwards raw point and header pointers to the preview cloud's queue along with the
        /// scaling and minimum offsets; `count` is the number of points at `shot`, and the memory
        /// belongs to the caller.
        /// </summary>
        internal unsafe void UpdatePointData(Point* shot, int count, Header* header, double resolution, double micrometerToUnit, double minX, double minY, double minZ)
        {
            _previewPointCloud.EnqueuePoints(_chart, shot, count, header, resolution, micrometerToUnit, minX, minY, minZ);
        }
    }
}
