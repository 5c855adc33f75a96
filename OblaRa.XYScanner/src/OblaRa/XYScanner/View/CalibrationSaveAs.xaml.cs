using System.Windows;
using System.Windows.Controls;

using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for CalibrationSaveAs.xaml
    /// </summary>
    public partial class CalibrationSaveAs : IView
    {
        #region Properties

        /// <summary>
        /// Title shown for the dialog that saves a calibration preset under a new name.
        /// </summary>
        public string Header
        {
            get { return Strings.CalibrationPresetSaveAs; }
        }

        /// <summary>
        /// Getter/setter for a flag indicating whether the view is resizable.
        /// This flag signals the logic to render the correct control set
        /// (resize or not) around the view control.
        /// </summary>
        public bool Resizable { get; set; }

        /// <summary>
        /// Part of the IView contract; it is not raised in this class.
        /// </summary>
        public event VisibilityChangedHandler VisibilityChanged;

        #endregion Properties

        #region Constructor

        public CalibrationSaveAs()
        {
            InitializeComponent();
        }

        #endregion Constructor
    }
}
