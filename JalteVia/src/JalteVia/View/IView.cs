/*
 * Describes a view's size, read-only header, resizability, and visibility-change notification.
 */
namespace JalteVia.View
{
    public interface IView
    {
        double Width { get; set; }

        double Height { get; set; }

        string Header { get; }

        bool Resizable { get; set; }

        event VisibilityChangedHandler VisibilityChanged;
    }
}
