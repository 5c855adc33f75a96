using System.Windows;
using System.Windows.Controls;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for DiskSpaceIndicatorView.xaml
    /// </summary>
    public partial class DiskSpaceIndicatorView : UserControl
    {
        /// <summary>
        /// Only loads its XAML; this control has no code of its own.
        /// </summary>
        public DiskSpaceIndicatorView()
        {
            InitializeComponent();
        }
    }
}
