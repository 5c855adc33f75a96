using JalteVia.View;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for RecipeFolderView.xaml: the recipe export of the settings dialog.
    /// </summary>
    public partial class RecipeFolderView : UserControl, IView
    {
        public RecipeFolderView()
        {
            InitializeComponent();
        }

        public string Header => "Export recipes";

        public bool Resizable { get; set; }

        public event VisibilityChangedHandler VisibilityChanged;
    }
}
