/*
 * Two units: Micrometer is 0 and Angle is 1, by declaration order.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum YUnit
    {
        Micrometer,

        Angle
    }
}
