/*
 * Lists surface shapes; Circle, the only member, has value 0.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum SurfaceType
    {
        Circle,
    }
}
