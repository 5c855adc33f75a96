// Stand-in for the chart library (Arction.Wpf.Charting.Annotations): annotations hold their text, place and look.
using Arction.Wpf.Charting.Views.View3D;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting.Annotations
{
    public class AnnotationTextStyle
    {
        public bool Visible { get; set; } = true;
    }

    public class AnnotationBase
    {
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public bool MouseInteraction { get; set; }
        public AnnotationStyle Style { get; set; }
        public Fill Fill { get; set; } = new Fill();
        public LineStyle ArrowLineStyle { get; set; } = new LineStyle();
        public TextShadow Shadow { get; set; } = new TextShadow();
        public CoordinateSystem LocationCoordinateSystem { get; set; }
        public object Tag { get; set; }
    }

    public class AnnotationXY : AnnotationBase
    {
        public AnnotationXYSizing Sizing { get; set; }
        public bool Behind { get; set; }
        public bool BorderVisible { get; set; } = true;
        public LineStyle BorderLineStyle { get; set; } = new LineStyle();
        public AnnotationTextStyle TextStyle { get; set; } = new AnnotationTextStyle();
        public AxisValuesBoundaries AxisValuesBoundaries { get; set; } = new AxisValuesBoundaries();
        public PointDoubleXY TargetAxisValues { get; set; } = new PointDoubleXY();
        public PointFloatXY LocationScreenCoords { get; set; } = new PointFloatXY();

        /// <summary>
        /// The view and axes are ignored in this stub, whereas in the library this constructor ties
        /// the annotation to that view and to those axes.
        /// </summary>
        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY) { }
    }

    public class Annotation3D : AnnotationBase
    {
        public AnnotationTargetCoordinates TargetCoordinateSystem { get; set; }
        public PointFloatXY LocationRelativeOffset { get; set; } = new PointFloatXY();
        public PointDoubleXYZ TargetAxisValues { get; set; } = new PointDoubleXYZ();

        /// <summary>
        /// The three axis bindings are ignored here as well.
        /// </summary>
        public Annotation3D(View3D owner, Axis3DBinding axisX, Axis3DBinding axisY, Axis3DBinding axisZ) { }
    }
}
