/*
 * Lists the supported UI frameworks; WPF is the only member.
 */
namespace JalteVia.View
{
    public enum UiFramework
    {
        WPF
    }
}
