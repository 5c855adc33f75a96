// Stand-in for the chart library (Arction.Wpf.Charting.Axes): axes hold their range and options; values map linearly onto the chart's size (2D) or the view's dimensions (3D).
using System;
using System.Windows.Media;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using Arction.Wpf.Charting.Views.View3D;

namespace Arction.Wpf.Charting.Axes
{
    public class AxisBase
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 10;
        public AxisValueType ValueType { get; set; }
        public bool MouseInteraction { get; set; }
        public double AxisThickness { get; set; }
        public bool AutoDivSpacing { get; set; }
        public bool AutoFormatLabels { get; set; }
        public bool Reversed { get; set; }
        public bool Visible { get; set; } = true;
        public bool LabelsVisible { get; set; } = true;
        public Color LabelsColor { get; set; }
        public Color AxisColor { get; set; }
        public GridOptions MajorGrid { get; set; } = new GridOptions();
        public bool MouseScaling { get; set; }
        public bool MouseScrolling { get; set; }
        public bool MouseDragSnapToDiv { get; set; }

        public event RangeChangedEventHandler RangeChanged;

        public void SetRange(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            RangeChanged?.Invoke(this, new RangeChangedEventArgs { NewMin = minimum, NewMax = maximum });
        }

        // Where a value lies along the axis: 0 at its start, 1 at its end.
        internal double Fraction(double value)
        {
            double f = (value - Minimum) / (Maximum - Minimum);
            return Reversed ? 1 - f : f;
        }

        internal double ValueAt(double fraction)
        {
            return Minimum + (Reversed ? 1 - fraction : fraction) * (Maximum - Minimum);
        }
    }

    public class Axis3DBase : AxisBase
    {
        private readonly Func<float> length;

        internal Axis3DBase(Func<float> length) { this.length = length; }

        public AxisTitle3D Title { get; set; } = new AxisTitle3D();
        public ScaleNibs ScaleNibs { get; set; } = new ScaleNibs();
        public UnitsTitle Units { get; set; } = new UnitsTitle();

        // The 3D world box is centred on the origin; the axis spans its length along it.
        public float ValueTo3DWorldCoord(double value)
        {
            return (float)((Fraction(value) - 0.5) * length());
        }
    }

    public class AxisX3D : Axis3DBase
    {
        internal AxisX3D(View3D owner) : base(() => owner.Dimensions.X) { }
    }

    public class AxisY3D : Axis3DBase
    {
        internal AxisY3D(View3D owner) : base(() => owner.Dimensions.Y) { }

        public event FormatValueLabelEventHandler FormatValueLabel;
    }

    public class AxisZ3D : Axis3DBase
    {
        internal AxisZ3D(View3D owner) : base(() => owner.Dimensions.Z) { }

        public AxisZLocation3D Location { get; set; }
    }

    public class AxisTitle3D
    {
        public string Text { get; set; }
        public Color Color { get; set; }
        public bool MouseInteraction { get; set; }
    }
}

// AxisX and AxisY are reached from the root namespace (ZCalibrationProfileView names them with only that one imported).
namespace Arction.Wpf.Charting
{
    // Screen coordinates run over the chart's width; DIPs and pixels are taken as the same.
    public class AxisX : AxisBase
    {
        private readonly ViewXY owner;

        public AxisXTitle Title { get; set; } = new AxisXTitle();
        public XAxisScrollMode ScrollMode { get; set; }
        public AlignmentVertical VerticalAlign { get; set; }
        public Alignment LabelsPosition { get; set; }
        public TickStyle MajorDivTickStyle { get; set; } = new TickStyle();
        public TickStyle MinorDivTickStyle { get; set; } = new TickStyle();

        internal AxisX(ViewXY owner) { this.owner = owner; }

        /// <summary>
        /// Here useDIP is ignored, the mapping spans the whole control width, and the result is
        /// true in every case. The library measures over the graph area and can convert between
        /// pixels and DIPs.
        /// </summary>
        public bool CoordToValue(int coord, out double value, bool useDIP = false, bool clampToRange = false)
        {
            double fraction = coord / owner.Chart.ActualWidth;
            value = ValueAt(clampToRange ? Math.Min(Math.Max(fraction, 0), 1) : fraction);
            return true;
        }

        /// <summary>
        /// Here too, the whole control width stands in for the graph area, and useDIP has no
        /// effect.
        /// </summary>
        public float ValueToCoord(double value, bool useDIP = false)
        {
            return (float)(Fraction(value) * owner.Chart.ActualWidth);
        }
    }

    // Screen coordinates run up the chart's height from its bottom edge.
    public class AxisY : AxisBase
    {
        private readonly ViewXY owner;

        public AxisYTitle Title { get; set; } = new AxisYTitle();
        public AlignmentHorizontal Alignment { get; set; }
        public bool AllowAutoYFit { get; set; }
        public bool UsePalette { get; set; }
        public PointLineSeries PaletteSeries { get; set; }
        public TickStyle MajorDivTickStyle { get; set; } = new TickStyle();
        public TickStyle MinorDivTickStyle { get; set; } = new TickStyle();

        public AxisY(ViewXY owner) { this.owner = owner; }

        /// <summary>
        /// Here useDIP is ignored and the whole control height is used, not the graph area.
        /// </summary>
        public bool CoordToValue(float coord, out double value, bool useDIP = false)
        {
            value = ValueAt(1 - coord / owner.Chart.ActualHeight);
            return true;
        }

        public float ValueToCoord(double value, bool useDIP = false)
        {
            return (float)((1 - Fraction(value)) * owner.Chart.ActualHeight);
        }
    }
}
