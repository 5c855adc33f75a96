// Stand-in for the chart library (Arction.Wpf.Charting.Views.ViewPie3D): the pie view holds its slices and options.
using System.Windows.Media;

namespace Arction.Wpf.Charting.Views.ViewPie3D
{
    public class LegendBoxPie : LegendBoxBase { }

    public class PieSlice
    {
        public double Value { get; set; }

        public PieSlice(string title, Color color, double value, ViewPie3D owner, bool showInLegend)
        {
            Value = value;
        }
    }

    public class ViewPie3D
    {
        public PieStyle3D Style { get; set; }
        public double Rounding { get; set; }
        public double StartAngle { get; set; }
        public LegendBoxPie LegendBox3DPie { get; set; } = new LegendBoxPie();
    }
}
