/*
 * A header user control whose help button opens one help window at a time, showing a HelpBoxView;
 * the window is kept in a field so clicks while it is open do nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// HeaderView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HeaderView : UserControl, IView
    {
        #region Private Fields

        /// <summary>
        /// Stays set after the window closes, which is why the click handler checks the open
        /// windows instead of testing for null.
        /// </summary>
        private Window _helpBoxWindow;
        private readonly string _headerString;
        private bool _isResizable = false;

        #endregion

        #region Public Constructors

        public HeaderView()
        {
            this.InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Properties

        public string Header => _headerString;
        public bool Resizable { get { return this._isResizable; } set { this._isResizable = value; } }

        #endregion Public Properties

        #region Public Events

        public event VisibilityChangedHandler VisibilityChanged;

        #endregion Public Events

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            HelpBoxView helpBoxView = new HelpBoxView();
            // Application.Current.Windows holds only open windows, so a closed or never-created
            // (null) window fails this check and a new one is built.
            if (!Application.Current.Windows.OfType<Window>().Contains(this._helpBoxWindow))
            {
                this._helpBoxWindow = new Window
                {
                    Content = helpBoxView,
                    Height = 840,
                    Width = 1480,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                }; ;

                this._helpBoxWindow.Show();
            }
        }
    }
}
