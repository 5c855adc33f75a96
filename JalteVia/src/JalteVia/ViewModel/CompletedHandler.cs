/*
 * A callback delegate with no parameters that returns nothing.
 */
namespace JalteVia.ViewModel
{
    public delegate void CompletedHandler();
}
