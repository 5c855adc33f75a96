/*
 * Callback signature for IView.VisibilityChanged, receiving the new visibility.
 */
namespace JalteVia.View
{
    public delegate void VisibilityChangedHandler(bool newVisibility);
}
