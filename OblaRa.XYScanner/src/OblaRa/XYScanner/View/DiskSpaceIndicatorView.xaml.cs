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
        /// Loads its XAML and shows the monitor of the program's drive.
        /// </summary>
        public DiskSpaceIndicatorView()
        {
            InitializeComponent();
            DataContext = new DiskSpaceMonitor();
        }
    }
}
