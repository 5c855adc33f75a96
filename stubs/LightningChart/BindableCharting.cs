// Stand-in for the chart library (Arction.Wpf.BindableCharting): the bindable chart control, a plain WPF Control.
namespace Arction.Wpf.BindableCharting
{
    public class LightningChartUltimate : System.Windows.Controls.Control { }
}
