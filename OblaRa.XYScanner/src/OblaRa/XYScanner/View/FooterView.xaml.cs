/*
 * Hosts the footer as an IView with an empty header, and tells subscribers through
 * OnViewLoadedEvent when the control has been loaded.
 */
using JalteVia.View;
using System.Windows;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for FooterView.xaml
    /// </summary>
    public partial class FooterView : UserControl, IView
    {
        public delegate void OnViewLoaded();

        public event OnViewLoaded OnViewLoadedEvent;

        public FooterView()
        {
            this.InitializeComponent();
        }
        public string Header
        {
            get
            {
                return "";
            }
        }
        private bool _resizable;
        public bool Resizable 
        {
            get => _resizable;
            set => _resizable = value;
        }
       
        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so the control can load
        /// before anyone listens.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.OnViewLoadedEvent?.Invoke();
        }

        public event VisibilityChangedHandler VisibilityChanged;
    }
}
