using JalteVia.View;
using System.Windows;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Dialog view of ZCompensationViewModel; RecipeViewModel shows it and closes it on OK or
    /// Cancel.
    /// </summary>
    public partial class ZCompensationParametersView : UserControl, IView
    {
        public ZCompensationParametersView()
        {
            InitializeComponent();
        }

        public string Header => "Z Compensation";

        public bool Resizable { get; set; }

        public event VisibilityChangedHandler VisibilityChanged;

        /// <summary>
        /// Closes the window the view is shown in.
        /// </summary>
        public void Close()
        {
            Window.GetWindow(this)?.Close();
        }
    }
}
