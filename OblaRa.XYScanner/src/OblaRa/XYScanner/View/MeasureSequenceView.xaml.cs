/*
 * WPF user control that implements IView by returning a constant header string and exposing a
 * settable resizable flag.
 */
using System.Windows.Controls;
using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for MeasureSequenceView.xaml
    /// </summary>
    public partial class MeasureSequenceView : UserControl, IView
    {
        public MeasureSequenceView()
        {
            InitializeComponent();
        }

        public string Header
        {
            get { return "Measure Sequence"; }
        }

        /// <summary>
        /// Starts false, so the view reports itself as not resizable until a caller sets Resizable.
        /// </summary>
        private bool _resizable = false;
        public bool Resizable
        {
            get { return _resizable; }
            set { _resizable = value; }
        }

        public event VisibilityChangedHandler VisibilityChanged;
    }
}
