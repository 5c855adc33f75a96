/*
 * Direction with two members, Up and Down, held by KneepointMeasurementRecipe.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum Dir
    {
        Up,
        Down
    }
}
