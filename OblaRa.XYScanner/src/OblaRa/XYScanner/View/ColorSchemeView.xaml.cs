/*
 * Wraps the color scheme XAML control as a view; construction only builds the markup, and header
 * and resizable state are stored as given by the host.
 */
using JalteVia.View;
using System.Windows;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for ColorSchemeView.xaml
    /// </summary>
    public partial class ColorSchemeView : UserControl, IView
    {
        private string _header;
        private bool _resizable;
        public event VisibilityChangedHandler VisibilityChanged;

        /// <summary>
        /// Starts null and returns whatever the host last assigned; nothing here sets it.
        /// </summary>
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                _header = value;
            }
        }
        public bool Resizable
        {
            get { return _resizable; }
            set { _resizable = value; }
        }
        public ColorSchemeView()
        {
            InitializeComponent();
        }
    }
}
