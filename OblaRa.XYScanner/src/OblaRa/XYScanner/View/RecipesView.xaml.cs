/*
 * Backs the recipes view. It builds a secondary chart through a ScanChartController, places it in
 * the MeasurementJobGraph grid, and forwards drawing and position marks to that controller.
 * Visibility changes, dialog host and peak detection dialog opening and closing, and grid resizes
 * are passed outward as plain events; resizes are throttled by a shared 100 ms timer. The LED
 * pulse width and next measurement text boxes accept digits only, and releasing Shift clears
 * ZJoggingStarted.
 */
using Arction.Wpf.Charting;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using JalteVia.View;
using MaterialDesignThemes.Wpf;
using System;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for RecipesView.xaml
    /// </summary>
    public partial class RecipesView : UserControl, IView
    {
        /// <summary>
        /// Static, so every instance shares one pending timer; while it is non-null, further size
        /// changes are ignored.
        /// </summary>
        private static Timer resizeTimer;
        public LightningChartUltimate Chart;

        public RecipesView()
        {
            InitializeComponent();

            // Must run before the grid placement below because it assigns Chart. The chartFactory
            // field initializer has already run at this point.
            InitUserInterface();
            
            Grid.SetRow(Chart, 0);
            Grid.SetColumn(Chart, 1);
            MeasurementJobGraph.Children.Add(Chart);
            Chart.IsEnabled = true;
            this.IsVisibleChanged += MeasurementView_IsVisibleChanged;
            new ScrollIntoViewForListBox().Attach(MeasurementItems);
        }

        public string Header { get { return "Recipes"; } }

        private bool _resizable;
        public bool Resizable { get { return _resizable; } set { _resizable = value; } }

        private bool _zJoggingStarted;
        public bool ZJoggingStarted { get { return _zJoggingStarted; } set { _zJoggingStarted = value; } }

        public event VisibilityChangedHandler VisibilityChanged;

        private void MeasurementView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Copied to a local so the null check and the call use the same delegate list; a new
            // value that is not a bool is dropped.
            VisibilityChangedHandler handler = VisibilityChanged;
            if (handler != null)
            {
                if (e.NewValue is bool)
                    handler((bool)e.NewValue);
            }
        }

        internal ScanChartController chartFactory = new ScanChartController();
        private void InitUserInterface()
        {
            Chart = chartFactory.CreateSecondaryChart();
            
        }

        internal void ShowScannerChart(Scanner scanner, Recipe recipeDumy, ScannerRecipe result, bool relativeMove)
        {
            // Draws on this view's own chart, with the fixed trailing arguments false and 175.
            chartFactory.DrawScanArea(Chart, scanner, recipeDumy, result, relativeMove, false, 175);
        }

        internal void MarkPosition(double handle_x, double handle_y)
        {
            chartFactory.SetFocusRange(handle_x, handle_y);
        }

        #region KeyHandler
        public event GridRootSizeChanged GridRootSizeChangedEvent;

        private void LedPulseWidthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk must be digits only: "5" passes, while "-" or "a" is marked handled
            // and not inserted.
            Regex re = new Regex("^[0-9]{1,}$", RegexOptions.IgnoreCase);

            if (!re.IsMatch(e.Text))
                e.Handled = true;
        }

        private void NextMeasTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("^[0-9]{1,}$", RegexOptions.IgnoreCase);

            if (!re.IsMatch(e.Text))
                e.Handled = true;
        }

        public void KeyUpEventHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                // Releasing either Shift key ends jogging only once. The flag is cleared before
                // CheckMotorReady, so later Shift releases do nothing until the flag is set again.
                if (ZJoggingStarted == true)
                {
                    ZJoggingStarted = false;
                    ScannerLink.GetInstance().CheckMotorReady();
                }
            }
        }

        public delegate void OnCloseDialogHost();
        public delegate void OnOpenDialogHost();

        public event OnCloseDialogHost CloseDialogHost;
        public event OnOpenDialogHost OpenDialogHost;
        internal void CollapseRecipeExpander(bool isOpned)
        {
            // Only an opening request acts; false leaves IsRecipeExpanded unchanged.
            if (isOpned)
            {
                AppServices.Measure.IsRecipeExpanded = false;
            }
        }

        public delegate void OnClosePeakDetectionHost();
        public delegate void OnOpenPeakDetectionHost();

        public event OnClosePeakDetectionHost ClosePeakDetectionHost;
        public event OnOpenPeakDetectionHost OpenPeakDetectionHost;

        private void DataGridView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (resizeTimer != null)
                return;

            // A burst of size changes therefore yields one notification about 100 ms after the
            // first change, not after the last.
            resizeTimer = new System.Timers.Timer
            {
                Interval = 100
            };
            resizeTimer.Elapsed += resizeTimer_Elapsed;
            resizeTimer.Start();
        }
        #endregion
        void resizeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Returns if the timer was already cleared.
            if (resizeTimer == null)
                return;

            resizeTimer.Stop();
            resizeTimer.Elapsed -= resizeTimer_Elapsed;
            resizeTimer = null;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the event is raised
            // through the view's dispatcher on the UI thread.
            this.Dispatcher?.Invoke(new Action(delegate
            {
                this.GridRootSizeChangedEvent?.Invoke();
            }));
        }

        private void DialogHost_DialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            // Passes the dialog host closing to CloseDialogHost subscribers; with none attached
            // this does nothing.
            this.CloseDialogHost?.Invoke();
        }
        private void DialogHost_DialogOpened(object sender, DialogOpenedEventArgs eventArgs)
        {
            this.OpenDialogHost?.Invoke();
        }

        private void DialogHost_PeakDetection_DialogClosing(object sender, DialogClosingEventArgs eventArgs)
        {
            // The same relay, for the peak detection dialog host.
            this.ClosePeakDetectionHost?.Invoke();
        }
        private void DialogHost_PeakDetection_DialogOpened(object sender, DialogOpenedEventArgs eventArgs)
        {
            this.OpenPeakDetectionHost?.Invoke();
        }
    }
}
