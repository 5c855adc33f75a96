// Stand-in for the chart library (Arction.Wpf.Charting.Titles): titles hold their text and look.
using System.Windows.Media;

namespace Arction.Wpf.Charting.Titles
{
    public class ChartTitle
    {
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public bool MouseInteraction { get; set; }
        public bool MoveByMouse { get; set; }
        public Color Color { get; set; }
    }

    public class AxisXTitle
    {
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public bool MouseInteraction { get; set; }
        public bool MoveByMouse { get; set; }
        public Color Color { get; set; }
    }

    public class AxisYTitle
    {
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public bool MouseInteraction { get; set; }
        public bool MoveByMouse { get; set; }
        public Color Color { get; set; }
    }
}
