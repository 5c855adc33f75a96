/*
 * Five averaging choices; XmlSerializer stores each by its member name.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum ArithmeticAverageType
    {
        Median,
        Average,
        MaxAverage10,
        RemoveOutliers,
        Angle,
    }
}
