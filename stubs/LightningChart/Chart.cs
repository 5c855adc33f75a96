// Stand-in for the chart library (Arction.Wpf.Charting): the chart control, a plain WPF Control holding its views and options; it draws nothing.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.View3D;
using Arction.Wpf.Charting.Views.ViewPie3D;
using Arction.Wpf.Charting.Views.ViewXY;

namespace Arction.Wpf.Charting
{
    public class LightningChartUltimate : Control
    {
        public LightningChartUltimate()
        {
            ViewXY = new ViewXY(this);
        }

        public ChartTitle Title { get; set; } = new ChartTitle();
        public ColorTheme ColorTheme { get; set; }
        public Fill ChartBackground { get; set; } = new Fill();
        public string ChartName { get; set; }
        public ChartRenderOptions ChartRenderOptions { get; set; } = new ChartRenderOptions();
        public ActiveView ActiveView { get; set; }
        public ViewXY ViewXY { get; }
        public View3D View3D { get; } = new View3D();
        public ViewPie3D ViewPie3D { get; } = new ViewPie3D();

        /// <summary>
        /// This stub never raises ChartMessage, whereas the library raises it to report errors and
        /// warnings.
        /// </summary>
        public event ChartMessageEventHandler ChartMessage;
        public event AfterRenderingEventHandler AfterRendering;
        public event MouseEventHandler MouseClick;

        /// <summary>
        /// This does nothing in the stub, whereas in the library it suspends rendering until
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate() { }

        public void EndUpdate() { InvalidateVisual(); }

        public void FullRepaint() { InvalidateVisual(); }

        /// <summary>
        /// The stub returns a default object here, not a description of the rendering device.
        /// </summary>
        public RenderDeviceInfo GetRenderDeviceInfo() { return new RenderDeviceInfo(); }

        // The chart counts as rendered each time WPF renders the control.
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            AfterRendering?.Invoke(this, new AfterRenderingEventArgs());
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            MouseClick?.Invoke(this, e);
        }
    }

    public class ChartMessageInfo
    {
        public ChartMessageSeverity MessageSeverity { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
    }

    public delegate void ChartMessageEventHandler(ChartMessageInfo info);

    public class AfterRenderingEventArgs : EventArgs { }

    public delegate void AfterRenderingEventHandler(object sender, AfterRenderingEventArgs e);

    public class RangeChangedEventArgs : EventArgs
    {
        public double NewMin { get; set; }
        public double NewMax { get; set; }
    }

    public delegate void RangeChangedEventHandler(object sender, RangeChangedEventArgs e);

    public class ZoomedXYEventArgs : EventArgs { }

    public class PannedXYEventArgs : EventArgs { }

    public class FormatValueLabelEventArgs : EventArgs { }

    public delegate string FormatValueLabelEventHandler(object sender, FormatValueLabelEventArgs e);

    public class CheckBoxStateChangedEventArgs : EventArgs
    {
        public object Series { get; set; }
        public bool IsChecked { get; set; }
    }

    public delegate void CheckBoxStateChangedEventHandler(object sender, CheckBoxStateChangedEventArgs e);

    public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, View3D view, LightningChartUltimate chart);
}
