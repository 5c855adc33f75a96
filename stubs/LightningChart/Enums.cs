// Stand-in for the chart library (Arction.Wpf.Charting): the enums the program uses, with only the members it uses.
namespace Arction.Wpf.Charting
{
    public enum Axis3DBinding { Primary }
    public enum AxisValueType { Number }
    public enum GradientFill { Solid, Linear }
    public enum Alignment { Near, Far, Right }
    public enum MouseButtonAction { None, Pan, Zoom }
    public enum ColorTheme { LightGray, BlackWhite, BureauBlack, Light }
    public enum ActiveView { ViewXY, View3D, ViewPie3D }
    public enum AlignmentVertical { Top, Bottom }
    public enum AlignmentHorizontal { Left, Center, Right }
    public enum Shape { Rectangle, Circle, FillCircle, Star }
    public enum ShapeType { Shape3D, Shape2D }
    // Warning is 30: MeasurementEditor logs what is above 30, the other handlers what is above Warning.
    public enum ChartMessageSeverity { Default, Info, Warning = 30, Error }
    // The same levels under the two other names the code compares with.
    public static class MessageSeverity { public const ChartMessageSeverity Warning = ChartMessageSeverity.Warning, Error = ChartMessageSeverity.Error; }
    public static class Severity { public const ChartMessageSeverity Warning = ChartMessageSeverity.Warning, Error = ChartMessageSeverity.Error; }
    public enum PointsType3D { Points, CompactColored, CompactPointsColored }
    public enum MouseOverHighlight { None }
    public enum LinePattern { Solid, Dot }
    public enum AnnotationStyle { Rectangle, RectangleAndArrow, RectangleCallout }
    public enum XAxisScrollMode { None }
    public enum TextShadowStyle { Normal, Soft }
    public enum PointColoringTarget { None, Fill, PointColor, PointFillColor }
    public enum GradientFillPoint { None, Solid }
    public enum ViewAspectRatio { Manual, AxisRange, EqualScale, EqualScales, UserDefined }
    public enum RectFillStyle { None, Bitmap, GradientAndBitmap }
    public enum PointShape3D { Sphere }
    public enum MouseWheelZooming { Disabled, Off, HorizontalAndVertical }
    public enum AxisZLocation3D { Zero, AtOrigin, BottomLeft, CenterOfYAxis }
    public enum YAxisAutoPlacement { None, AllLeft, EachAxisSeparate, LeftAlignedWithFullHeight }
    public enum XAxisAutoPlacement { None, AllBottom, BottomAlignedWithFullWidth, EachAxisSeparate }
    public enum BitmapFillLayout { Stretch, Stretched }
    public enum AnnotationXYSizing { AxisValuesBoundaries, MaintainWidthHeightAspect }
    public enum SurfaceWireframeType3D { None }
    public enum RightToLeftZoomActionXY { None, Zoom, ZoomOut }
    public enum CoordinateSystem { AbsolutePixels, RelativeCoordinatesToTarget }
    public enum ContourLineType3D { None, ColorMap }
    public enum BitmapSmoothing { Bilinear, Medium }
    public enum BarsGrouping { ByLocation, Positive }
    public enum AxisBinding { X, Y }
    public enum SurfaceFillStyle { PalettedByY }
    public enum PaletteType { Gradient, Smooth }
    public enum LightedSurfaceSide { Front }
    public enum LegendBoxLayout { Vertical }
    public enum BarsTitleHorizontalAlign { Center }
    public enum BarsOrientation { Vertical, Horizontal }
    public enum AnnotationTargetCoordinates { AxisValues }
    public enum PieStyle3D { Cylinder }
    public enum MouseButtonAction3D { None }
    public enum BarsStacking { None }
    public enum RendererDeviceType { AutoPreferD9 }
    public enum ZoomArea3D { Dimensions }
    public enum WallGridStripXZ { None }
}
