// Stand-in for the chart library (Arction.Wpf.Charting.Views): what the legend boxes of every view share.
namespace Arction.Wpf.Charting.Views
{
    public class LegendBoxBase
    {
        public enum LegendBoxScrollBarVisibility { None }

        public bool Visible { get; set; } = true;
        public LegendBoxLayout Layout { get; set; }
        public PointIntXY Offset { get; set; } = new PointIntXY();
        public System.Windows.Media.Color HighlightSeriesTitleColor { get; set; }
    }
}
