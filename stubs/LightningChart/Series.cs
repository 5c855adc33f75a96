// Stand-in for the chart library (Arction.Wpf.Charting.Series): what every series holds.
using System.Windows.Input;

namespace Arction.Wpf.Charting.Series
{
    public class SeriesBase
    {
        public SeriesTitle Title { get; set; } = new SeriesTitle();
        public bool Visible { get; set; } = true;
        public bool ShowInLegendBox { get; set; }
        public bool MouseInteraction { get; set; }
        public MouseOverHighlight MouseHighlight { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// This stub never raises MouseClick; the library raises it when the series is clicked.
        /// </summary>
        public event MouseEventHandler MouseClick;
    }
}
