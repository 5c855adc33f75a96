/*
 * Hosts the XY position calibration layout defined in its XAML as an IView, with its title taken
 * from the CalibratingXYPosition resource and Resizable kept as a plain stored flag.
 */
using System.Windows.Controls;
using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for CalibrationNoZView.xaml
    /// </summary>
    public partial class CalibrationNoZView : UserControl, IView
    {
        public CalibrationNoZView()
        {
            InitializeComponent();
        }

        public string Header => global::OblaRa.XYScanner.Properties.Resources.CalibratingXYPosition;
        private bool _resizable;
        public bool Resizable
        {
            get => _resizable;
            set => _resizable = value;
        }

        public event VisibilityChangedHandler VisibilityChanged;
    }
}
