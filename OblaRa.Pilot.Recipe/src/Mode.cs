/*
 * Timing mode for PerformanceMeasurement, either Elapsed or Timestamp, stored by name.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum Mode
    {
        Elapsed,
        Timestamp
    }
}
