/*
 * Wraps the mirror position XAML control as a view with a fixed header and a host-settable
 * resizable flag; the constructor only builds the markup.
 */
using JalteVia.View;
using System.Windows;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for MirrorPositionNoZView.xaml
    /// </summary>
    public partial class MirrorPositionNoZView : UserControl, IView
    {
        private bool _resizable;
        public event VisibilityChangedHandler VisibilityChanged;
        public MirrorPositionNoZView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fixed text with no setter, so callers cannot rename this view.
        /// </summary>
        public string Header
        {
            get { return "Mirror Position"; }
        }

        public bool Resizable
        {
            get { return _resizable; }
            set { _resizable = value; }
        }
    }
}
