/*
 * A WPF control that draws a Z calibration profile: Z position against the X value of each
 * coordinate, with one line for the uncorrected points and one for the corrected points.
 * CreateChart builds and styles a LightningChart and places it in GridZCalibrationProfile.
 * UpdateChart reads the Chart property, so CreateChart has to run first. Each UpdateChart call
 * pads the axis ranges around both point lists, replaces the plotted series and writes an averaged
 * Y deviation into the title. Chart messages are traced, and those above Warning severity are also
 * logged.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using OblaRa.XYScanner;
using JalteVia.View;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for ZCalibrationProfileView.xaml
    /// </summary>
    public partial class ZCalibrationProfileView : UserControl, IView
    {
        #region Constructor
        public ZCalibrationProfileView()
        {
            // Loads the XAML-defined elements, including GridZCalibrationProfile, which
            // CreateChart later fills with the chart.
            InitializeComponent();
        }
        #endregion Constructor

        #region Event Listener
        /// <summary>
        /// Attached in CreateChart. Every message goes to the trace output, but only messages with
        /// a severity above Warning reach the error log.
        /// </summary>
        private void Chart_ChartMessage(ChartMessageInfo e)
        {
            String message = "Chart message: " + e.MessageSeverity.ToString() + " " + e.Description + " " + e.Details;

            // Show in VS output window.
            Trace.WriteLine(message);

            // Log errors.
            if (e.MessageSeverity > ChartMessageSeverity.Warning)
                logger.Error(message);
        }
        #endregion

        #region Public Method

        #region Init chart
        /// <summary>
        /// Create chart
        /// </summary>
        public void CreateChart()
        {
            // Create a chart

            // Create chart
            Chart = new LightningChartUltimate();

            // Attached before BeginUpdate so that messages raised while the chart is being
            // configured are also caught.
            Chart.ChartMessage += Chart_ChartMessage;

            // start chart updating
            Chart.BeginUpdate();

            // The title starts empty. UpdateChart writes the deviation text into it on every call.
            Chart.Title = new Arction.Wpf.Charting.Titles.ChartTitle()
            {
                Text = String.Empty,
                MouseInteraction = false,
                MoveByMouse = false
            };

            // Set margins.
            Chart.Margin = new Thickness(5, 5, 5, 0);
            Chart.Background = Brushes.White;

            Chart.ColorTheme = ColorTheme.Light;
            Chart.ChartBackground = new Arction.Wpf.Charting.Fill() { Color = Colors.White, GradientFill = GradientFill.Solid };
            Chart.Background = Brushes.White;

            ViewXY viewXY = Chart.ViewXY;
            viewXY.GraphBackground.Color = Colors.White;

            // Show Legend box.
            viewXY.LegendBoxes[0].Visible = true;


            AxisX axisX = viewXY.XAxes[0];
            axisX.Title = new Arction.Wpf.Charting.Titles.AxisXTitle()
            {
                Visible = true,
                Text = "Time (sec) ",
                MouseInteraction = false,
                Color = Colors.DarkGray,
                MoveByMouse = false,
            };
            // With scrolling and mouse scaling turned off, the axis ranges change only through the
            // SetRange calls in UpdateChart.
            axisX.ScrollMode = XAxisScrollMode.None;
            axisX.ValueType = AxisValueType.Number;
            axisX.MouseScaling = false;
            axisX.MouseInteraction = false;
            

            AxisY axisY = viewXY.YAxes[0];
            axisY.Title = new Arction.Wpf.Charting.Titles.AxisYTitle()
            {
                Visible = true,
                Text = "Z Position (um)",
                MouseInteraction = false,
                Color = Colors.DarkGray,
                MoveByMouse = false,
            };
            axisY.ValueType = AxisValueType.Number;
            axisY.MouseScaling = false;
            axisY.MouseInteraction = false;
            // No series exist yet at this point. Once data arrives, UpdateChart sets the ranges
            // explicitly.
            viewXY.ZoomToFit();

            Chart.EndUpdate();

            // Each call adds a new chart to the grid and repoints Chart to it.
            GridZCalibrationProfile.Children.Add(Chart);
        }
        #endregion

        #region Update chart
        /// <summary>
        /// Both lists feed one shared set of X and Z extremes. The Y value of each coordinate is
        /// averaged into the title deviation. If measuredPoints has at least two entries, the
        /// average is taken over measuredPoints; otherwise it is taken over previousPoints. For
        /// example, with one measured point and previous Y values 0.2 and 0.4, the title shows
        /// 0.300.
        /// </summary>
        public void UpdateChart(List<ZCalibrationView.Coordinate> previousPoints, List<ZCalibrationView.Coordinate> measuredPoints, double z)
        {
            double avgError = 0;

            // The extremes start inverted so that the first point sets both bounds. With no points
            // at all they stay inverted; the Z span is then widened around zero below and the
            // X axis range is left as it was.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minZ = double.MaxValue;
            double maxZ = double.MinValue;
            
            var previousList = new List<SeriesPoint>();
            foreach (var coordinate in previousPoints)
            {
                // Y from the uncorrected points counts toward the deviation only when fewer than
                // two corrected points exist.
                if (measuredPoints.Count < 2)
                    avgError += coordinate.Y;
                previousList.Add(new SeriesPoint(coordinate.X, coordinate.Z));
                if (coordinate.X < minX)
                    minX = coordinate.X;
                if (coordinate.X > maxX)
                    maxX = coordinate.X;
                if (coordinate.Z < minZ)
                    minZ = coordinate.Z;
                if (coordinate.Z > maxZ)
                    maxZ = coordinate.Z;
            }
            // The count check prevents dividing by zero. If both lists are empty, the deviation
            // stays 0.
            if (measuredPoints.Count < 2 && previousPoints.Count > 0)
                avgError /= previousPoints.Count;

            var measuredList = new List<SeriesPoint>();
            foreach (var coordinate in measuredPoints)
            {
                // Once there are two or more corrected points, their Y values alone set the
                // deviation, and the Y values from previousPoints are not added.
                if (measuredPoints.Count >= 2)
                    avgError += coordinate.Y;
                measuredList.Add(new SeriesPoint(coordinate.X, coordinate.Z));
                if (coordinate.X < minX)
                    minX = coordinate.X;
                if (coordinate.X > maxX)
                    maxX = coordinate.X;
                if (coordinate.Z < minZ)
                    minZ = coordinate.Z;
                if (coordinate.Z > maxZ)
                    maxZ = coordinate.Z;
            }
            if (measuredPoints.Count >= 2)
                avgError /= measuredPoints.Count;

            // A Z span below 1.1 is widened to 1.2, centred on the midpoint. For example, Z from
            // 10.0 to 10.5 gives a midpoint of 10.25 and a range of 9.65 to 10.85.
            if (maxZ - minZ < 1.1)
            {
                var mid = (maxZ + minZ) / 2;
                minZ = mid - 0.6;
                maxZ = mid + 0.6;
            }

            Chart.BeginUpdate();
            var viewXY = this.Chart.ViewXY;

            // The X range is set only when at least one point was seen, and it is padded by 10% of
            // the span on each side. For example, X from 0 to 20 becomes -2 to 22.
            if (minX <= maxX)
                viewXY.XAxes[0].SetRange(minX - 0.1 * (maxX - minX), maxX + 0.1 * (maxX - minX));
            // The Y range gets the same 10% padding. For example, 9.65 to 10.85 (span 1.2) becomes
            // 9.53 to 10.97.
            viewXY.YAxes[0].SetRange(minZ - 0.1 * (maxZ - minZ), maxZ + 0.1 * (maxZ - minZ));

            Chart.Title.Text = String.Format("Calibration Profile (Deviation from the best fit linear line: {0:f3} \u03BCm)", avgError);

            // Removing all freeform series makes each call replace the plotted lines instead of
            // piling new ones on top of the old.
            viewXY.FreeformPointLineSeries.Clear();

            // A series is added only when its list has points, so the legend shows only the lines
            // that are actually drawn.
            if (previousList.Count > 0)
            {
                var series = new FreeformPointLineSeries(viewXY, viewXY.XAxes[0], viewXY.YAxes[0]);
                series.Title.Text = "Uncorrected position (raw data)";
                series.LineStyle.Width = 2;
                series.LineStyle.Color = Colors.Blue;
                series.MouseHighlight = Arction.Wpf.Charting.MouseOverHighlight.None;
                series.MouseInteraction = false;
                // Points takes an array built from the list.
                series.Points = previousList.ToArray();
                viewXY.FreeformPointLineSeries.Add(series);
            }
            
            if (measuredList.Count > 0)
            {
                var series = new FreeformPointLineSeries(viewXY, viewXY.XAxes[0], viewXY.YAxes[0]);
                series.Title.Text = "Corrected position";
                series.LineStyle.Width = 2;
                series.LineStyle.Color = Colors.Orange;
                series.MouseHighlight = Arction.Wpf.Charting.MouseOverHighlight.None;
                series.MouseInteraction = false;
                series.Points = measuredList.ToArray();
                viewXY.FreeformPointLineSeries.Add(series);
            }

            Chart.EndUpdate();
        }
        #endregion

        #endregion


        #region Public Property
        #region of IView
        /// <summary>
        /// <see cref="JalteVia.View.IView.Header"/>
        /// </summary>
        public string Header
        {
            get
            {
                // A fixed caption that does not depend on the chart's state.
                return "Deviation";
            }
        }

        /// <summary>
        /// Starts false and changes only through the Resizable setter.
        /// </summary>
        bool resizable = false;
        /// <summary>
        /// <see cref="JalteVia.View.IView.Resizable"/>
        /// </summary>
        public bool Resizable
        {
            get
            {
                return resizable;
            }
            set
            {
                resizable = value;
            }
        }

        /// <summary>
        /// Backing delegate for VisibilityChanged. The add and remove accessors only combine
        /// handlers into this field and remove them from it.
        /// </summary>
        VisibilityChangedHandler visibilityChanged = null;
        /// <summary>
        /// <see cref="JalteVia.View.IView.VisibilityChanged"/>
        /// </summary>
        public event VisibilityChangedHandler VisibilityChanged
        {
            add
            {
                visibilityChanged += value;
            }
            remove
            {
                visibilityChanged -= value;
            }
        }
        #endregion of IView
        #region of ZCalibrationProfile
        /// <summary>
        /// Property for Chart 
        /// </summary>
        public LightningChartUltimate Chart { get; private set; }

        /// <summary>
        /// Property for Unit 
        /// </summary>
        public string Unit;
        #endregion of ZCalibrationProfile.

        /// <summary>
        /// Reads AppServices.Logger on every access rather than keeping its own copy.
        /// </summary>
        private static Logger logger
        {
            get
            {
                return AppServices.Logger;
            }
        }
        #endregion Public Property
    }
}
