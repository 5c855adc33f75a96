/*
 * Code-behind for a user control that meets IView with a header read from LA and a Resizable flag
 * that starts false, adding nothing beyond loading its XAML.
 */
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for SelectMinidocView.xaml
    /// </summary>
    public partial class SelectMinidocView : UserControl, IView
    {
        private bool _resizable = false;

        public SelectMinidocView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read-only and fixed; callers cannot change the header.
        /// </summary>
        public string Header => LA.UI_SELECT_MINIDOC;

        public bool Resizable { get => _resizable; set => _resizable = value; }

        public event VisibilityChangedHandler VisibilityChanged;
    }
}
