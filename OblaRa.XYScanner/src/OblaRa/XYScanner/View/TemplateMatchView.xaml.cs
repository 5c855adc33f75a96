/*
 * Draws a grid of float intensities as a picture inside GridTemplateImage. InitializeView builds a
 * white chart with a reversed Y axis and a fixed aspect ratio, then calls SetData. SetData finds
 * the minimum and maximum of the data, colors each sample between them, and places it as a dot at
 * its column and row, scaled by the micrometer converter. Chart messages are traced, and the more
 * severe ones are logged.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using OblaRa.XYScanner.View.Converters;
using JalteVia.View;
using NLog;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for TemplateMatchView.xaml
    /// </summary>
    public partial class TemplateMatchView : UserControl, IView
    {
        private string _header;

        /// <summary>
        /// Running range of the intensities; SetData fills it, and the color mapping then reads it.
        /// </summary>
        public struct IntensityMinMax
        {
            public double Min;
            public double Max;

            /// <summary>
            /// Sets Min to int.MaxValue and Max to int.MinValue so the first sample replaces both,
            /// e.g. after Reset a value of 3.5 gives Min = Max = 3.5.
            /// </summary>
            public void Reset()
            {
                Min = int.MaxValue;
                Max = int.MinValue;
            }
        }

        private bool _resizable = false;
        private Logger _logger => AppServices.Logger;
        private readonly MicrometerToUnitConverter _converter = new MicrometerToUnitConverter();
        private LightningChartUltimate m_chart;
        private IntensityMinMax m_intensityMinMax;


        public string Header
        {
            get => _header;
            set => _header = value;
        }

        public bool Resizable
        {
            get => _resizable;
            set => _resizable = value;
        }

        public event VisibilityChangedHandler VisibilityChanged;

        public TemplateMatchView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects at least width*height values in row-major order (index = row*width + column).
        /// Each call creates a new chart and adds it to the grid.
        /// </summary>
        public void InitializeView(float[] data, uint width, uint height)
        {
            m_chart = new LightningChartUltimate()
            {
                Width = 400,
                Height = 400,
            };
            m_chart.ChartMessage += OnChartMessage;

            // All settings and the data series are applied between here and EndUpdate, before the
            // chart is added to the grid.
            m_chart.BeginUpdate();

            m_chart.Title = new ChartTitle()
            {
                Text = string.Empty
            };

            m_chart.ColorTheme = ColorTheme.BlackWhite;
            m_chart.ChartBackground = new Fill()
            {
                Color = Colors.White,
                GradientFill = GradientFill.Solid
            };
            m_chart.Background = System.Windows.Media.Brushes.White;
            m_chart.ActiveView = ActiveView.ViewXY;

            ViewXY viewXY = m_chart.ViewXY;
            viewXY.GraphBackground.Color = Colors.White;
            viewXY.GraphBackground.GradientFill = GradientFill.Solid;

            AxisX xAxis = viewXY.XAxes[0];
            xAxis.ValueType = AxisValueType.Number;
            xAxis.Title.Text = LA.TOOLTIP_TM_XAXIS;

            AxisY yAxis = viewXY.YAxes[0];
            yAxis.ValueType = AxisValueType.Number;
            yAxis.Title.Text = LA.TOOLTIP_TM_YAXIS;
            // Reversed so that row 0 is drawn at the top, as in an image.
            yAxis.Reversed = true;

            viewXY.LegendBoxes[0].Visible = false;

            viewXY.ZoomPanOptions.AspectRatioOptions.AspectRatio = ViewAspectRatio.UserDefined;
            // A ratio of 1 keeps an X unit as long as a Y unit, so the grid is not stretched.
            viewXY.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH = 1;
            viewXY.ZoomPanOptions.MiddleMouseButtonAction = MouseButtonAction.Zoom;

            // Must run after the axes are set up, since the series is bound to XAxes[0] and
            // YAxes[0].
            SetData(data, width, height);

            // display whole data
            m_chart.ViewXY.XAxes[0].SetRange(0, _converter.ScaleToFine(width));
            // With width 100 and height 50, X spans 0..ScaleToFine(100) and Y spans
            // 0..ScaleToFine(50).
            m_chart.ViewXY.YAxes[0].SetRange(0, _converter.ScaleToFine(height));

            m_chart.EndUpdate();

            GridTemplateImage.Children.Add(m_chart);
        }

        private void OnChartMessage(ChartMessageInfo Info)
        {
            string message = "Severity: " + Info.MessageSeverity.ToString() + " Description: " + Info.Description + " Details: " + Info.Details;
            Trace.WriteLine(message);

            // Only severities ordered above Error reach the logger; an Error itself is only
            // traced.
            if (Info.MessageSeverity > Severity.Error)
                _logger.Error(message);
        }

        private void SetData(float[] data, uint width, uint height)
        {
            // E.g. width 3 and height 2 give 6 points.
            int numPoints = (int)width * (int)height;

            // A full first pass is needed because each color depends on the final minimum and
            // maximum.
            m_intensityMinMax.Reset();
            for(var i= 0; i< numPoints; ++i)
            {
                var value = data[i];
                UpdateIntensityMinMax(value);
            }

            var values = new SeriesPoint[numPoints];

            for (uint i = 0; i < numPoints; i += 1)
            {
                // Column is i % width and row is i / width; with width 3, i = 4 gives column 1,
                // row 1.
                values[i].X = (float)_converter.ScaleToFine((int)(i % width));
                values[i].Y = (float)_converter.ScaleToFine((int)(i / width));

                // The map gets each value together with the minimum and maximum found above; its
                // color is rebuilt as a WPF Color from the ARGB parts.
                var color = ColorMap.ValueToColor(data[i], m_intensityMinMax.Min, m_intensityMinMax.Max);
                values[i].PointColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            // One series holds every sample as a 4x4 borderless circle with no connecting line,
            // colored per point and ignoring the mouse.
            var pointsSeries = new FreeformPointLineSeries(m_chart.ViewXY, m_chart.ViewXY.XAxes[0], m_chart.ViewXY.YAxes[0])
            {
                MouseInteraction = false,
                LineVisible = false,
                PointsVisible = true,
                PointStyle =
                {
                    Width = 4,
                    Height = 4,
                    Shape = Shape.Circle,
                    GradientFill = GradientFillPoint.None,
                    BorderWidth = 0
                },

                IndividualPointColoring = PointColoringTarget.PointColor,
                Points = values
            };

            m_chart.ViewXY.FreeformPointLineSeries.Add(pointsSeries);
        }

        /// <summary>
        /// Both checks run on every value, so the first value after Reset sets both Min and Max.
        /// </summary>
        private void UpdateIntensityMinMax(double intensity)
        {
            double localMin = m_intensityMinMax.Min;
            double localMax = m_intensityMinMax.Max;

            if (localMin > intensity)
            {
                m_intensityMinMax.Min = intensity;
            }
            if (m_intensityMinMax.Max < intensity)
            {
                m_intensityMinMax.Max = intensity;
            }
        }
    }
}
