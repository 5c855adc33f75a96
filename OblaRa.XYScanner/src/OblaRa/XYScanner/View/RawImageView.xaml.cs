/*
 * Shows one 8-bit scan frame in two linked LightningChart charts. The upper chart draws the frame
 * as a greyscale or pseudo-colour bitmap behind a crosshair and a thinned outline point series,
 * and the lower chart shows the intensities of one image column as bars. A producer calls
 * CopyImage, which copies a frame under _lockObject and sets _isDataAvailable; UpdateBitmap then
 * turns that copy into a palette bitmap and clears the flag so the next frame is accepted. While
 * maximized, mouse moves over the upper chart pick a column, which drives UpdateBarChart and
 * DisplayCrossHairs from the same shared byte array. The upper chart's vertical axis range is
 * pushed to the lower chart's depth axis, and dragging the profile grid's top edge resizes the
 * profile and raises NotifyImageSizeChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OblaRa.XYScanner.Annotations;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View.Converters;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using NLog;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;

namespace OblaRa.XYScanner.View
{
    public partial class RawImageView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised at the end of a profile drag, whenever a drag changes ProfileHeight, and whenever
        /// RawImageGrid changes size.
        /// </summary>
        public delegate void OnImageSizeChanged();
        public event OnImageSizeChanged NotifyImageSizeChange;

        private Logger Logger
        {
            get { return AppServices.Logger; }
        }

        /// <summary>
        /// Guards _rawImageBytes, _width and _height, which CopyImage replaces while UpdateBitmap
        /// and UpdateBarChart read them; each reader holds the lock for its whole pass over the
        /// array.
        /// </summary>
        private readonly object _lockObject = new object();

        private readonly LightningChartUltimate _lcRawImage;
        private readonly LightningChartUltimate _lcProfile;
        private readonly AnnotationXY _lcImageWpf;
        private AnnotationXY _profileAnnotation;

        // Store our point lines
        private FreeformPointLineSeries _crossHairsLines;
        /// <summary>
        /// Horizontal threshold marker on the profile chart, drawn only in pseudo-colour mode.
        /// </summary>
        private FreeformPointLineSeries _thresholdLine;
        /// <summary>
        /// Invisible corner points that UpdateBitmap rewrites with the image extents.
        /// </summary>
        private FreeformPointLineSeries _borderLines;

        /// <summary>
        /// Setting MinZ also announces the properties computed from it, so bindings on the zoom
        /// range and the lower out-of-range band refresh; an equal value raises nothing.
        /// </summary>
        public double MinZ
        {
            get { return _minZ; }
            set
            {
                if (value.Equals(_minZ))
                    return;
                _minZ = value;
                OnPropertyChanged();
                OnPropertyChanged("MinZoomY");
                OnPropertyChanged("LowerOutOfZRangeMinLimitUm");
                OnPropertyChanged("LowerOutOfZRangeMaxLimitUm");
            }
        }

        public double MaxZ
        {
            get { return _maxZ; }
            set
            {
                if (value.Equals(_maxZ))
                    return;
                _maxZ = value;
                OnPropertyChanged();
                OnPropertyChanged("MaxZoomY");
                OnPropertyChanged("UpperOutOfZRangeMinLimitUm");
                OnPropertyChanged("UpperOutOfZRangeMaxLimitUm");
                OnPropertyChanged("UpperOutOfZRangeBandMaxLimit");
            }
        }

        /// <summary>
        /// Fixed band limits; only the limits at MinZ and MaxZ move with the Z window.
        /// </summary>
        public double LowerOutOfZRangeBandMinLimit
        {
            get { return 0; }
        }

        public double LowerOutOfZRangeMinLimitUm
        {
            get { return double.MinValue; }
        }

        public double LowerOutOfZRangeMaxLimitUm
        {
            get { return MinZ; }
        }

        public double UpperOutOfZRangeBandMinLimit
        {
            get { return 800; }
        }

        public double UpperOutOfZRangeMinLimitUm
        {
            get { return MaxZ; }
        }

        public double UpperOutOfZRangeBandMaxLimit
        {
            get { return _zMax; }
        }

        public double UpperOutOfZRangeMaxLimitUm
        {
            get { return 50000; }
        }

        /// <summary>
        /// Pads the Z window by 100 below MinZ before converting with ScaleToFine; with MinZ at 300
        /// the lower zoom limit is ScaleToFine(200). SetAutoFitY applies this range when auto fit
        /// is off.
        /// </summary>
        public double MinZoomY
        {
            get { return _convertUmToUnit.ScaleToFine(MinZ - 100); }
        }

        public double MaxZoomY
        {
            get { return _convertUmToUnit.ScaleToFine(MaxZ + 100); }
        }

        /// <summary>
        /// Size of the image area; RawImageViewModel announces both after a reset or a change of
        /// the maximize control.
        /// </summary>
        public double ZoomScrollWidth => RawImageGrid.ActualWidth;

        public double ZoomScrollHeight => RawImageGrid.ActualHeight;

        /// <summary>
        /// Set through AdjustControlSize; mouse tracking and crosshairs work only while this is
        /// true.
        /// </summary>
        public bool Maximized
        {
            get { return _isMaximized; }
            set
            {
                _isMaximized = value;
            }
        }

        private readonly MicrometerToUnitConverter _convertUmToUnit = new MicrometerToUnitConverter();

        private int _lastProfileHeight;

        private bool _resizingFlag;

        /// <summary>
        /// The setter raises no change notice itself, so each caller that changes ProfileHeight
        /// raises "ProfileHeight" where it wants the binding refreshed.
        /// </summary>
        public int ProfileHeight
        {
            get { return _profileHeight; }
            private set
            {
                _profileHeight = value;
            }
        }

        /// <summary>
        /// Each change redraws the threshold line; the palette picks up the new value on the next
        /// UpdateBitmap.
        /// </summary>
        public int Threshold
        {
            get { return _threshold; }
            set
            {
                _threshold = value;
                DisplayThreshold();
            }
        }

        public bool IsPseudoColor
        {
            get { return _isPseudoColor; }
            set
            {
                _isPseudoColor = value;
                DisplayThreshold();
                OnPropertyChanged();
            }
        }

        public bool IsIntensityMaximized
        {
            get { return _isIntensityMaximized; }

            set
            {
                _isIntensityMaximized = value;
                // Zero while the maximize control is hidden. Otherwise, when maximized, the
                // profile fills all but 100 pixels of the grid (an 800-pixel grid gives 700); when
                // not, it returns to the height saved by AdjustControlSize.
                ProfileHeight = IsMaximizeVisible ? (_isIntensityMaximized ? (int)RawImageViewGrid.ActualHeight - 100 : _lastProfileHeight) : 0;
                OnPropertyChanged("ProfileHeight");
                OnPropertyChanged();
            }
        }

        public bool IsMaximizeVisible
        {
            get { return _isMaximizeVisible; }
            set
            {
                _isMaximizeVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Enables click-to-freeze on the upper chart; the freeze itself is held in _freezRawImage.
        /// </summary>
        public bool FreezeMode
        {
            get { return _isFreezVisible; }
            set
            {
                _isFreezVisible = value;
                OnPropertyChanged();
            }
        }
        private bool _freezRawImage;
        private bool _isPseudoColor;
        private bool _isIntensityMaximized;
        private bool _isMaximizeVisible;
        private bool _isFreezVisible;
        private bool _isMaximized;
        /// <summary>
        /// Set by CopyImage and cleared by UpdateBitmap once the frame is drawn; while it is set,
        /// CopyImage drops incoming frames so the copy being drawn is not replaced.
        /// </summary>
        private bool _isDataAvailable;
        private bool _mirroredX;
        private bool _mirroredY;
        private bool _chartsFitted;
        /// <summary>
        /// Becomes true after the upper chart's first render and is never reset here; until then
        /// CopyImage ignores frames.
        /// </summary>
        private bool _forceUpdate;
        /// <summary>
        /// CopyImage swaps these: _height holds the width argument and serves as the bitmap's row
        /// length and stride (its column count), while _width holds the height argument and is the
        /// row count.
        /// </summary>
        private int _height;
        private int _width;
        /// <summary>
        /// Visible depth range of the upper chart's vertical axis, clamped to 0.._width by
        /// xAxis_RangeChanged.
        /// </summary>
        private double _minIndex;
        private double _maxIndex;
        private double _minZ;
        private double _maxZ;
        private byte[] _rawImageBytes;
        private int _profileHeight;
        private int _threshold;
        /// <summary>
        /// Lets UpdateBarChart set the profile depth axis to 0.._width once, on its first bar
        /// series.
        /// </summary>
        private bool _justCreated = true;

        /// <summary>
        /// Static, so shared by every RawImageView: after ZoomRequired, only the first instance to
        /// receive a frame clears it and fits its chart.
        /// </summary>
        private static bool _fitCharts = true;

        /// <summary>
        /// Fixed top of the upper out-of-range band, exposed as UpperOutOfZRangeBandMaxLimit.
        /// </summary>
        private readonly int _zMax = 1088;

        /// <summary>
        /// True when the visible depth span is under 50 units, for example 0 to 40; bar value
        /// labels are then shown and the hover annotation in UpdateProfileAnnotation is suppressed.
        /// </summary>
        private bool _dataAvailable
        {
            get { return _maxIndex - _minIndex < 50; }
        }

        public bool IsFreezeVisible
        {
            get
            {
                // Transforms the button's bottom-left point into RawImageCanvas coordinates; the
                // button counts as visible only while that bottom edge lies above the bottom of
                // RawImageGrid.
                var topLeftOfControl = FreezeButton.TransformToAncestor(RawImageCanvas).Transform(new Point(0, FreezeButton.ActualHeight));
                return RawImageGrid.ActualHeight > topLeftOfControl.Y;
            }
        }

        public RawImageView()
        {
            InitializeComponent();
            
            // The raw image chart goes in grid row 0 and the profile chart in row 1; the out
            // parameter hands back the annotation that UpdateBitmap fills with each frame.
            _lcRawImage = CreateRawImageChart(out _lcImageWpf);
            _lcProfile = CreateProfileChart();

            Grid.SetRow(_lcRawImage, 0);
            Grid.SetColumn(_lcRawImage, 0);

            RawImageViewGrid.Children.Add(_lcRawImage);

            Grid.SetRow(_lcProfile, 1);
            Grid.SetColumn(_lcProfile, 0);

            RawImageViewGrid.Children.Add(_lcProfile);
        }

        public LightningChartUltimate CreateRawImageChart(out AnnotationXY image)
        {
            var chart = new LightningChartUltimate
            {
                Title = new ChartTitle() { Text = string.Empty },
                Margin = new Thickness(5, 5, 5, 0),
                Background = Brushes.White,
                ColorTheme = ColorTheme.Light,
                Foreground = Brushes.White,
                ChartBackground = new Fill() { Color = Colors.White, GradientFill = GradientFill.Solid }
            };
            chart.ChartMessage += Chart_ChartMessage;
            chart.MouseClick += Chart_MouseClick;
            chart.MouseMove += Chart_MouseMove;
            // AfterRendering sets _forceUpdate, which CopyImage waits for before accepting any
            // frame.
            chart.AfterRendering += Chart_AfterRendering;

            chart.BeginUpdate();

            // Setup view
            var view = chart.ViewXY;
            view.AxisLayout.AutoAdjustMargins = false;
            view.Margins = new Thickness(0);
            view.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.EachAxisSeparate;
            view.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.EachAxisSeparate;
            view.ZoomPanOptions.AspectRatioOptions.AspectRatio = ViewAspectRatio.Manual;
            view.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH = 1;
            view.ZoomPanOptions.RightMouseButtonAction = MouseButtonAction.None;

            // Setup x-axis
            var xAxis = view.XAxes[0];
            xAxis.ValueType = AxisValueType.Number;
            xAxis.VerticalAlign = AlignmentVertical.Bottom;
            xAxis.MajorDivTickStyle.Alignment = Alignment.Far;
            xAxis.MinorDivTickStyle.Alignment = Alignment.Far;
            xAxis.LabelsPosition = Alignment.Far;
            xAxis.Title = new AxisXTitle { Visible = false, MouseInteraction = false, MoveByMouse = false };
            xAxis.MajorGrid.Visible = false;
            xAxis.LabelsColor = Colors.Red;
            xAxis.ScrollMode = XAxisScrollMode.None;
            xAxis.MouseInteraction = false;

            // Setup y-axis
            var yAxis = view.YAxes[0];
            yAxis.ValueType = AxisValueType.Number;
            // Reversed, so row values grow downward like the bitmap's rows.
            yAxis.Reversed = true;
            yAxis.Alignment = AlignmentHorizontal.Right;
            yAxis.MajorDivTickStyle.Alignment = Alignment.Right;
            yAxis.MinorDivTickStyle.Alignment = Alignment.Right;
            yAxis.Title = new AxisYTitle { Visible = false, MouseInteraction = false, MoveByMouse = false };
            yAxis.MajorGrid.Visible = false;
            yAxis.LabelsColor = Colors.Red;
            yAxis.MouseInteraction = false;

            // Clear legendboxes
            view.LegendBoxes.Clear();
            view.Annotations.Clear();

            // Setup Image annotation
            image = new AnnotationXY(view, xAxis, yAxis) { Sizing = AnnotationXYSizing.MaintainWidthHeightAspect };
            image.Fill.Style = RectFillStyle.GradientAndBitmap;
            image.Fill.Bitmap.Layout = BitmapFillLayout.Stretched;
            image.Fill.Color = Colors.Transparent;
            image.Fill.GradientFill = GradientFill.Solid;
            image.Style = AnnotationStyle.Rectangle;
            image.MouseInteraction = false;
            image.Behind = true;
            image.Shadow.Visible = false;
            image.TextStyle.Visible = false;
            image.BorderLineStyle.Width = 1f;
            image.BorderLineStyle.Color = Colors.Red;
            view.Annotations.Add(image);

            // Series 0 receives the thinned outline points from UpdateBitmap and, being included
            // in auto fit, takes part in ZoomToFit in FitRawImage.
            view.PointLineSeries.Add(new PointLineSeries());
            view.PointLineSeries[0].IncludeInAutoFit = true;

            // Store our cross hairs line
            _crossHairsLines = new FreeformPointLineSeries(view, xAxis, yAxis) { MouseInteraction = false, LineStyle = { Color = Colors.Gold, Pattern = LinePattern.Dot } };
            view.FreeformPointLineSeries.Add(_crossHairsLines);

            // Store our border marker lines
            _borderLines = new FreeformPointLineSeries(view, xAxis, yAxis) { MouseInteraction = false, LineVisible = false, PointsVisible = false };
            view.FreeformPointLineSeries.Add(_borderLines);

            // The ranges are set before the handler is attached, so these starting values are not
            // pushed to the profile chart; later vertical zooms are.
            yAxis.SetRange(0, 600);
            xAxis.SetRange(0, 2048);
            yAxis.RangeChanged += xAxis_RangeChanged;

            chart.EndUpdate();

            return chart;
        }

        public LightningChartUltimate CreateProfileChart()
        {
            var chart = new LightningChartUltimate()
            {
                Title = new ChartTitle() { Text = string.Empty, MouseInteraction = false, MoveByMouse = false },
                Margin = new Thickness(5, 5, 5, 0),
                Background = Brushes.White,
                ChartBackground = new Fill() { Color = Colors.White, GradientFill = GradientFill.Solid },
                ColorTheme = ColorTheme.Light
            };
            chart.BeginUpdate();
            chart.ChartMessage += Chart2_ChartMessage;
            chart.MouseClick += Chart2_MouseClick;
            chart.MouseMove += ChartProfile_MouseMove;

            // Setup view
            var view = chart.ViewXY;
            view.GraphBackground.Color = Colors.White;
            view.LegendBoxes[0].Visible = false;
            view.BarViewOptions.Grouping = BarsGrouping.ByLocation;
            view.BarViewOptions.BarSpacing = 0;
            view.BarViewOptions.Stacking = BarsStacking.None;
            view.ZoomPanOptions.MouseWheelZooming = MouseWheelZooming.Off;
            view.ZoomPanOptions.RightMouseButtonAction = MouseButtonAction.None;

            // Setup x-axis
            var xAxis = view.XAxes[0];
            xAxis.ValueType = AxisValueType.Number;

            xAxis.Title = new AxisXTitle { Visible = true, Text = "Depth (um)", Color = Colors.DarkGray, MouseInteraction = false, MoveByMouse = false };
            xAxis.ScrollMode = XAxisScrollMode.None;
            xAxis.MouseInteraction = false;
            // Recomputes bar thickness whenever the depth range changes, including changes pushed
            // from the upper chart.
            xAxis.RangeChanged += xAxis_RangeChanged_1;

            // Setup y-axis
            var yAxis = view.YAxes[0];
            yAxis.Title = new AxisYTitle { Visible = true, Text = "Height (ADC)", Color = Colors.DarkGray, MouseInteraction = false, MoveByMouse = false };
            yAxis.MouseInteraction = false;
            // Fixed 0 to 255, the full range of one intensity byte.
            yAxis.SetRange(0, 255);

            _thresholdLine = new FreeformPointLineSeries(view, xAxis, yAxis) { MouseInteraction = false, LineStyle = { Color = Colors.DarkGray, Pattern = LinePattern.Dot } };
            view.FreeformPointLineSeries.Add(_thresholdLine);

            // Hover read-out for one bar; absolute pixel placement lets UpdateProfileAnnotation
            // place it by screen coordinates while its arrow targets axis values.
            _profileAnnotation = new AnnotationXY(view, xAxis, yAxis)
            {
                LocationCoordinateSystem = CoordinateSystem.AbsolutePixels,
                Style = AnnotationStyle.RectangleAndArrow,
                Fill = new Fill() { Color = Colors.White },
                ArrowLineStyle = new LineStyle() { Color = Colors.Black },
                MouseInteraction = false,
                Visible = false
            };

            // Add the profile annotation to the chart.
            view.Annotations.Add(_profileAnnotation);

            view.ZoomToFit();
            chart.EndUpdate();

            return chart;
        }

        /// <summary>
        /// Turns off pseudo colour and intensity maximize; through those setters this also removes
        /// the threshold line and resizes the profile.
        /// </summary>
        private void ResetDisplay(object sender, RoutedEventArgs e)
        {
            IsPseudoColor = false;
            IsIntensityMaximized = false;
        }

        private void RawImageViewGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ProfileHeight <= 0)
                return;

            var position = e.GetPosition(ProfileGrid);

            // A press in the top 5 pixels of ProfileGrid starts a drag resize, and only while the
            // profile is showing.
            _resizingFlag = position.Y >= 0 && position.Y < 5;
        }

        private void RawImageViewGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _resizingFlag = false;
            NotifyImageSizeChange?.Invoke();
        }

        private void RawImageViewGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Stop resizing once the left button has been released
            if (_resizingFlag && e.LeftButton == MouseButtonState.Released)
            {
                _resizingFlag = false;
                return;
            }
            if (ProfileHeight <= 0)
                return;

            var position = e.GetPosition(ProfileGrid);
            // Shows the resize cursor over the 5-pixel edge or during a drag.
            Cursor = _resizingFlag || (position.Y >= 0 && position.Y < 5) ? Cursors.SizeNS : Cursors.Arrow;
            // The position is relative to ProfileGrid, so dragging above its top gives a negative
            // Y and a taller profile: height 200 with the mouse at Y=-50 yields 250.
            var modified = ProfileHeight - (int)position.Y;

            // The new height is taken only if the profile stays over 100 pixels and more than 100
            // pixels remain for the rest of the grid.
            if (_resizingFlag && modified > 100)
            {
                if (RawImageViewGrid.ActualHeight - modified > 100)
                    ProfileHeight = modified;
                else
                    return;

                OnPropertyChanged("ProfileHeight");
                OnPropertyChanged("AllSizeLimitsApply");

                // Notify parent the sizes have been changed
                NotifyImageSizeChange?.Invoke();
            }
        }

        private void RawImageGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            NotifyImageSizeChange?.Invoke();
        }

        private void DisplayThreshold()
        {
            // Returns quietly if the profile chart or threshold series has not been created yet.
            if (_lcProfile == null)
                return;

            if (_thresholdLine == null)
                return;

            // The line is drawn only in pseudo-colour mode, where entries below Threshold are
            // tinted in UpdateBitmap; otherwise it is removed.
            if (!IsPseudoColor)
            {
                _thresholdLine.Clear();
                return;
            }

            _lcProfile.BeginUpdate();

            _thresholdLine.Clear();

            // A horizontal line at the threshold intensity across the full depth 0.._width.
            _thresholdLine.AddPoints(new[] { new SeriesPoint(0, Threshold), new SeriesPoint(_width, Threshold) }, false);

            _lcProfile.EndUpdate();
        }

        private void Chart_ChartMessage(ChartMessageInfo e)
        {
            var message = $"Main Chart {e.MessageSeverity.ToString()}: {e.Description}: {e.Details}";
            Trace.WriteLine(message);
            // Severities at or below Error in the library's ordering also go to the application
            // log; every message goes to Trace.
            if (e.MessageSeverity <= ChartMessageSeverity.Error)
                Logger.Error(message);
        }

        private void Chart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            _forceUpdate = true;
        }

        private void Chart_MouseClick(object sender, MouseEventArgs e)
        {
            // In freeze mode each click toggles the freeze, so a second click resumes live
            // tracking.
            if (FreezeMode)
                _freezRawImage = !_freezRawImage;
        }

        private void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            if (!Maximized)
                return;

            double indexX;
            // Converts the mouse pixel to an x value, which is a column index into the image; the
            // int casts below truncate it to the column under the cursor.
            _lcRawImage.ViewXY.XAxes[0].CoordToValue((int)Mouse.GetPosition(_lcRawImage).X, out indexX, false, true);

            // Nothing to update while we're frozen
            if (FreezeMode && _freezRawImage)
                return;

            UpdateBarChart((int)indexX);

            DisplayCrossHairs((int)indexX);
        }

        /// <summary>
        /// Attached to the upper chart's y axis. Its visible range, clamped to 0.._width, becomes
        /// the profile chart's depth range, and bar labels switch on once fewer than 50 rows are in
        /// view.
        /// </summary>
        private void xAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            _minIndex = Math.Max(e.NewMin, 0);
            _maxIndex = Math.Min(e.NewMax, _width);
            _lcProfile.ViewXY.XAxes[0].SetRange(_minIndex, _maxIndex);
            foreach (var series in _lcProfile.ViewXY.BarSeries)
            {
                series.LabelStyle.Visible = _dataAvailable;
            }
        }

        private void Chart2_ChartMessage(ChartMessageInfo _)
        {
            string message = $"RawImageProfile Chart {_.MessageSeverity.ToString()}: {_.Description}: {_.Details}";
            Trace.WriteLine(message);
            if (_.MessageSeverity <= ChartMessageSeverity.Error)
                Logger.Error(message);
        }

        private void Chart2_MouseClick(object sender, MouseEventArgs e)
        {
            UpdateProfileAnnotation(e.GetPosition(_lcProfile));
        }

        private void ChartProfile_MouseMove(object sender, MouseEventArgs e)
        {
            UpdateProfileAnnotation(e.GetPosition(_lcProfile));
        }

        private void xAxis_RangeChanged_1(object sender, RangeChangedEventArgs e)
        {
            // Nothing to resize before the first profile has been drawn.
            if (_lcProfile.ViewXY.BarSeries.Count == 0)
                return;

            _lcProfile.ViewXY.BarSeries[0].BarThickness = CalculateBarThickness(e.NewMin, e.NewMax);
        }

        private void DisplayCrossHairs(int value)
        {
            var chart = _lcRawImage;

            // Break if we're already disposed
            if (chart == null)
                return;

            if (_crossHairsLines == null)
                return;

            // Check we are maximized and inside the image - if not dump the lines
            if (!Maximized || value < 0 || value >= _height)
            {
                // When maximized, an out-of-image column always clears the lines; when not
                // maximized, they are cleared only if points remain, so repeated calls do no chart
                // work.
                if (Maximized || !Maximized && _crossHairsLines.Points.Length != 0)
                    _crossHairsLines.Clear();

                return;
            }

            _lcRawImage.BeginUpdate();

            _crossHairsLines.Clear();

            // A vertical line at the column, spanning rows 0 to _width.
            _crossHairsLines.AddPoints(new[] { new SeriesPoint(value, 0), new SeriesPoint(value, _width) }, false);

            _lcRawImage.EndUpdate();
        }

        /// <summary>
        /// Pixels per axis unit across the given range, clamped to 1.._width: a range of 0 to 600
        /// drawn over 1200 pixels gives bars 2 pixels thick.
        /// </summary>
        private int CalculateBarThickness(double min, double max)
        {
            double valueRange = max - min;
            return Math.Min(Math.Max((int)((_lcProfile.ViewXY.XAxes[0].ValueToCoord(max, false) - _lcProfile.ViewXY.XAxes[0].ValueToCoord(min, false)) / valueRange), 1), _width);
        }

        private void UpdateBarChart(int position)
        {
            // Columns outside 0.._height-1 clear the bars and the title.
            if (position < 0 || position >= _height)
            {
                _lcProfile.ViewXY.BarSeries.Clear();
                _lcProfile.Title.Text = "";
                return;
            }

            // Before any axis range change _maxIndex is still zero, so it is set to the full
            // depth.
            if (Math.Abs(_maxIndex) < double.Epsilon)
                _maxIndex = _width;

            var values = new List<BarSeriesValue>();

            lock (_lockObject)
            {
                // Bar x walks the rows of the chosen column. With _height=4, _width=3, position=1
                // and x=0, the byte index is 1 normally, 9 with _mirroredX (row reversed only) and
                // 10 with _mirroredY (row and column reversed, like a 180 degree turn).
                for (int x = 0; x < _width; x++)
                {
                    int position3;
                    if (_mirroredY)
                        position3 = _height - position - 1 + (_width - x - 1) * _height;
                    else
                        position3 = _mirroredX ? position + (_width - x - 1) * _height : position + x * _height;
                    var value = new BarSeriesValue(x, _rawImageBytes[position3], _rawImageBytes[position3].ToString());
                    values.Add(value);
                }
            }

            _lcProfile.BeginUpdate();

            // A fresh series replaces the old one on every call; its labels start visible only
            // when the visible depth span is under 50.
            var series = new BarSeries(_lcProfile.ViewXY, _lcProfile.ViewXY.XAxes[0], _lcProfile.ViewXY.YAxes[0])
            {
                BarThickness = CalculateBarThickness(_lcProfile.ViewXY.XAxes[0].Minimum, _lcProfile.ViewXY.XAxes[0].Maximum),
                Fill = { Color = Colors.Gold, GradientColor = Colors.DarkGray, GradientFill = GradientFill.Linear, GradientDirection = -90 },
                BorderColor = Colors.Lime,
                LabelStyle = { Visible = _dataAvailable, Angle = 0 },
                MouseHighlight = MouseOverHighlight.None,
                MouseInteraction = false,
                Shadow = { Visible = false },
                Values = values.ToArray()
            };

            _lcProfile.ViewXY.BarSeries.Clear();

            _lcProfile.ViewXY.BarSeries.Add(series);

            if (_justCreated)
            {
                _lcProfile.ViewXY.XAxes[0].SetRange(0, _width);
                _justCreated = false;
            }

            _lcProfile.Title.Text = "Profile=" + position;

            _lcProfile.EndUpdate();
        }

        private void UpdateProfileAnnotation(Point position)
        {
            var viewXY = _lcProfile.ViewXY;
            if (viewXY.BarSeries.Count == 0)
                return;

            var series = viewXY.BarSeries[0];
            // When zoomed in, the labels already show each value, so the hover annotation is
            // skipped.
            if (series.LabelStyle.Visible)
                return;

            _lcProfile.BeginUpdate();

            // The annotation is visible only while the pointer is over a bar.
            _profileAnnotation.Visible = series.IsMouseOver((int)position.X, (int)position.Y, true);
            if (!_profileAnnotation.Visible)
            {
                _lcProfile.EndUpdate();
                return;
            }

            double mouseX;
            viewXY.XAxes[0].CoordToValue((int)position.X, out mouseX, false, true);
            double mouseY;
            viewXY.YAxes[0].CoordToValue((float)(int)position.Y, out mouseY, true);

            // The value under the pointer must index a bar in Values before that bar is read for
            // the text.
            if (mouseX < 0 || mouseX >= series.Values.Length)
            {
                _profileAnnotation.Visible = false;
                _lcProfile.EndUpdate();
                return;
            }
            _profileAnnotation.TargetAxisValues.X = mouseX;
            _profileAnnotation.TargetAxisValues.Y = mouseY;

            // ProfileHeight 300 gives 300/10+60 = 90; heights over 450 use 105 and heights under
            // 100 use 50. The same margin is compared below with intensity values and with pixel
            // coordinates.
            int yMargin = ProfileHeight > 450 ? 105 : (ProfileHeight < 100 ? 50 : ((ProfileHeight / 10) + 60));

            // Keep the annotation within the y-axis bounds.
            // Min bounds.
            double autofitMinPosOnChart = 0.15 * (viewXY.YAxes[0].Maximum - viewXY.YAxes[0].Minimum) + viewXY.YAxes[0].Minimum;
            // Max bounds.
            double autofitMaxPosOnChart = 0.85 * (viewXY.YAxes[0].Maximum - viewXY.YAxes[0].Minimum) + viewXY.YAxes[0].Minimum;
            double chartY = position.Y;

            // Near the low or high end, the label is pulled back to the larger of the margin and
            // the 15% mark, or to the smaller of 255 minus the margin and the 85% mark. With a
            // range of 0..255 and a margin of 90, a pointer at 50 is placed at value 90.
            if (mouseY < yMargin || mouseY < autofitMinPosOnChart)
                chartY = viewXY.YAxes[0].ValueToCoord(Math.Max(yMargin, autofitMinPosOnChart), true);
            else if (mouseY > 255 - yMargin || mouseY > autofitMaxPosOnChart)
                chartY = viewXY.YAxes[0].ValueToCoord(Math.Min(255 - yMargin, autofitMaxPosOnChart), true);

            // Past 90% of the visible depth range the box goes 100 pixels left of the pointer;
            // otherwise it goes 100 pixels right.
            bool isPastCenter = mouseX > 0.9 * (viewXY.XAxes[0].Maximum - viewXY.XAxes[0].Minimum) + viewXY.XAxes[0].Minimum;
            _profileAnnotation.LocationScreenCoords.X = isPastCenter ? (float)position.X - 100 : (float)position.X + 100;
            // Final clamp of the screen Y to the pixel range yMargin..ProfileHeight-yMargin.
            _profileAnnotation.LocationScreenCoords.Y = (float)(chartY < yMargin ? yMargin : (chartY > ProfileHeight - yMargin ? ProfileHeight - yMargin : chartY));
            _profileAnnotation.Text = $"X: {mouseX}\r\nIntensity: {series.Values[(int)mouseX].Value}";

            _lcProfile.EndUpdate();
        }

        /// <summary>
        /// Returns the control to live, greyscale, unmaximized profile display and asks for a fresh
        /// fit on the next accepted frame.
        /// </summary>
        public void Reset()
        {
            _freezRawImage = false;
            IsPseudoColor = false;
            IsIntensityMaximized = false;
            FreezeMode = false;
            ZoomRequired();
        }

        /// <summary>
        /// Accepts a frame only after the first render and once the previous copy has been drawn;
        /// otherwise the frame is dropped, not queued. The bytes are copied, so later changes to
        /// the caller's array do not reach the stored frame.
        /// </summary>
        public void CopyImage(byte[] rawImageBytes, int width, int height)
        {
            if (_isDataAvailable)
                return;

            if (!_forceUpdate)
                return;

            lock (_lockObject)
            {
                _rawImageBytes = new byte[rawImageBytes.Length];
                rawImageBytes.CopyTo(_rawImageBytes, 0);
                _height = width;
                _width = height;
                _isDataAvailable = true;
            }
            // The fit is queued on the dispatcher rather than run here, and it happens once per
            // ZoomRequired across all instances because _fitCharts is static.
            if (!_chartsFitted && _fitCharts)
            {
                _fitCharts = false;
                Dispatcher?.BeginInvoke(new Action(FitRawImage));
                _chartsFitted = true;
            }
        }

        private void FitRawImage()
        {
            _lcRawImage.BeginUpdate();
            _lcRawImage.ViewXY.ZoomToFit();
            _lcRawImage.EndUpdate();
        }

        /// <summary>
        /// A non-zero flipX sets _mirroredX and flipXy sets _mirroredY; these flags also steer how
        /// UpdateBarChart indexes the bytes.
        /// </summary>
        public void UpdateBitmap(int flipX, bool flipXy)
        {
            // A zero size leaves nothing to draw, so any pending frame is discarded.
            if (_height == 0 || _width == 0)
                _isDataAvailable = false;

            if (!_isDataAvailable)
                return;

            _mirroredX = flipX != 0;
            _mirroredY = flipXy;

            _lcRawImage.BeginUpdate();
            Image image;
            GCHandle pinnedBytes;
            lock (_lockObject)
            {
                pinnedBytes = GCHandle.Alloc(_rawImageBytes, GCHandleType.Pinned);
                // The bitmap wraps _rawImageBytes directly with no copy, using _height as both the
                // row length and the stride, so the array must stay unchanged and alive while the
                // bitmap is read; it is pinned until the bitmap has been saved.
                var bitmap = new Bitmap(_height, _width, _height, PixelFormat.Format8bppIndexed, pinnedBytes.AddrOfPinnedObject());
                // Every fourth column is scanned for its first and last bright row to build the
                // outline point series.
                const int downsampleMultiple = 4;
                var Cur2DProfile = new List<SeriesPoint>();

                // downsample to provide 2D profile points
                for (int indexX = 0; indexX < _height; indexX += downsampleMultiple)
                {
                    int indexMinY = 0;
                    int indexMaxY = _width;
                    // Rows are stepped by two, and each is paired with the row beneath it; a hit
                    // needs the row above 33 and the next row above 20. indexMaxY ends with the
                    // smallest hit row and indexMinY with the largest.
                    for (int indexY = 0; indexY < _width - 2; indexY += 2)
                    {
                        var pixelValue = _rawImageBytes[indexX + indexY * _height];
                        var pixelValueNext = _rawImageBytes[indexX + indexY * _height + _height];  // +1 for next Y pixel
                        if (pixelValue > 33 && pixelValueNext > 20) // ignore pixel value outliers
                        {
                            if (indexY < indexMaxY)
                                indexMaxY = indexY;
                            if (indexY > indexMinY)
                                indexMinY = indexY;
                        }
                    }
                    int xPoint = indexX;
                    // With _mirroredX, the rows and the column are mapped to their mirror
                    // positions, matching the 180 degree turn applied to the bitmap below.
                    if (_mirroredX)
                    {
                        indexMaxY = _width - indexMaxY - 1;
                        indexMinY = _width - indexMinY - 1;
                        xPoint = _height - indexX - 1;  
                    }
                    // Columns with no hit keep the starting values 0 and _width (or their
                    // mirrors), which these bounds reject; so are hits on row 0 and within 10 rows
                    // of the end. With _width 600 and hits on rows 100 to 300, the points are
                    // (x,300) and (x,100).
                    if (indexMinY > 0 && indexMinY < _width - 10)
                    {
                        Cur2DProfile.Add(new SeriesPoint() { X = xPoint, Y = indexMinY });
                    }
                    if (indexMaxY > 0 && indexMaxY < _width - 10)
                    {
                        Cur2DProfile.Add(new SeriesPoint() { X = xPoint, Y = indexMaxY });
                    }
                }

                // The points are sorted by x and drawn as points only, with no connecting line.
                _lcRawImage.ViewXY.PointLineSeries[0].Points = Cur2DProfile.OrderBy(o => o.X).ToArray();
                _lcRawImage.ViewXY.PointLineSeries[0].LineVisible = false;
                _lcRawImage.ViewXY.PointLineSeries[0].Visible = true;

                var pal = bitmap.Palette;

                // Generate a greyscale colour table
                for (int i = 0; i < pal.Entries.Length; i++)
                    pal.Entries[i] = Color.FromArgb(0xff, i, i, i);

                if (IsPseudoColor)
                {
                    // Set pink for max range
                    if (Scanner.SensorTypeHighSpeed)
                    {
                        // Entries 230 to 254 turn pink, while the last entry stays grey; other
                        // sensors mark only the last entry.
                        for (int i = 230; i < pal.Entries.Length - 1; i++)
                            pal.Entries[i] = Color.FromArgb(0xff, 0xff, 0xc0, 0xc0);
                    }
                    else
                    {
                        pal.Entries[pal.Entries.Length - 1] = Color.FromArgb(0xff, 0xff, 0xc0, 0xc0);
                    }

                    //Set blue for below threshold
                    for (int i = 0; i < Threshold; i++)
                    {
                        // The blue channel is 2i+64 capped at 255: entry 10 becomes (10,10,84),
                        // and from entry 96 the blue stays at 255.
                        int g = Math.Min((i * 2) + 64, 0xFF);
                        pal.Entries[i] = Color.FromArgb(0xff, i, i, g);
                    }
                }

                bitmap.Palette = pal;
                image = bitmap;

                // Frees CopyImage to accept the next frame.
                _isDataAvailable = false;
            }

            // Either mirror flag turns the whole picture 180 degrees.
            if (_mirroredY)
            {
                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            else if (_mirroredX)
            {
                image.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            var memoryStream = new MemoryStream();
            // Saving to PNG copies the pixels out, after which the bitmap is disposed and the
            // pinned array released; the stream is rewound so BitmapFrame reads it from the start.
            image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            image.Dispose();
            pinnedBytes.Free();
            memoryStream.Position= 0;
            _lcImageWpf.Fill.Bitmap.Image = BitmapFrame.Create(memoryStream);
            _lcImageWpf.Fill.BitmapSmoothing = BitmapSmoothing.Bilinear;
            // Binds the picture to axis values 0.._height across and 0.._width down, so one axis
            // unit is one pixel.
            _lcImageWpf.AxisValuesBoundaries.SetValues(0, _height, 0, _width);

            _borderLines.Clear();

            _borderLines.Points = new[]
            {
                new SeriesPoint(0 , 0, Colors.Black),
                new SeriesPoint(_height , 0,Colors.Black),
                new SeriesPoint(0 , _width, Colors.Black),
                new SeriesPoint(_height , _width, Colors.Black)
            };

            _lcRawImage.EndUpdate();
        }

        // Command to force one off update
        public void RepaintRawImage()
        {
            _lcRawImage.FullRepaint();
        }

        /// <summary>
        /// Switches the upper chart's automatic y fit; when it is turned off, the view goes to the
        /// padded Z window and the full column range.
        /// </summary>
        public void SetAutoFitY(bool autoFitY)
        {
            _lcRawImage.ViewXY.ZoomPanOptions.AutoYFit.Enabled = autoFitY;
            _lcRawImage.ViewXY.ZoomPanOptions.AutoYFit.UpdateInterval = 1000;

            if (!autoFitY)
            {
                _lcRawImage.BeginUpdate();
                _lcRawImage.ViewXY.YAxes[0].SetRange(MinZoomY, MaxZoomY);
                _lcRawImage.ViewXY.XAxes[0].SetRange(0, _height);
                _lcRawImage.EndUpdate();
            }
        }

        /// <summary>
        /// When maximized, keeps a positive profile height or starts at 30% of the parent (1000
        /// gives 300); otherwise the profile collapses to 0 and DisplayCrossHairs clears the
        /// crosshair.
        /// </summary>
        public void AdjustControlSize(bool maximized, int parentHeight)
        {
            Maximized = maximized;

            _lastProfileHeight = Maximized ? (ProfileHeight <= 0 ? (int)(0.3*parentHeight) : ProfileHeight) : 0;

            ProfileHeight = _lastProfileHeight;

            if(!Maximized)
                DisplayCrossHairs(0);

            OnPropertyChanged("MinMaxZVisibility");
        }

        /// <summary>
        /// Makes the next accepted frame fit the chart again.
        /// </summary>
        public void ZoomRequired()
        {
            _chartsFitted = false;
            _fitCharts = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
