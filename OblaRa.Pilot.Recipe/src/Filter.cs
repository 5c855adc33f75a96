/*
 * Filter choice with two members; None is the default value.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum Filter
    {
        None,
        Cutoff,
    }
}
