using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalteVia.View;

namespace OblaRa.XYScanner.View {
    /// <summary>
    /// Interaction logic for CalibrationView.xaml
    /// </summary>
    public partial class CalibrationView : UserControl, IView {
        public string Header {
            get {
                return "Calibration";
            }
        }

        public bool Resizable {
            get; set;
        }

        public event VisibilityChangedHandler VisibilityChanged;

        public CalibrationView() {
            InitializeComponent();

            // The handler is copied to a local first so that an unsubscribe from another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            IsVisibleChanged += (object e, DependencyPropertyChangedEventArgs args) => {
                VisibilityChangedHandler handler = VisibilityChanged;

                if (handler != null) {
                    // NewValue is boxed; only a bool is forwarded, anything else is dropped
                    // without notice.
                    if (args.NewValue is bool) {
                        bool b = (bool)args.NewValue;
                        handler(b);
                    }
                }
            };
        }

        public void InitializeCharts(ZCalibrationView dataView, ZCalibrationProfileView profileView) {
            Grid.SetRow(dataView, 1);
            Grid.SetColumn(dataView, 0);

            Grid.SetRow(profileView, 2);
            Grid.SetColumn(profileView, 0);

            GridCalibrationView.Children.Add(dataView);
            GridCalibrationView.Children.Add(profileView);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // The 10 units are a margin; without this check a grid shorter than that would give a
            // negative height, which WPF rejects.
            if (GridCalibration.ActualHeight > 10) {
                GroupBoxCalibrationView.Height = GridCalibration.ActualHeight - 10;
                GroupBoxCalibrationData.Height = GridCalibration.ActualHeight - 10;
            }
        }

        /// <summary>
        /// Accepts an optional sign, optional digits, an optional dot and optional trailing
        /// digits, e.g. "-3.5", ".5", "5." or "-".
        /// </summary>
        private static readonly Regex _regex = new Regex(@"^[+-]?\d*\.?\d*$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Checks only the text just typed, not the whole box, so a lone "-" or "." keystroke is
        /// accepted and a value like "-1.5" can be entered one key at a time.
        /// </summary>
        private void NumberValidationTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            if (!_regex.IsMatch(e.Text)) {
                e.Handled = true;
            }
        }
    }
}
