/*
 * Area measurement with no settings of its own: Equals only narrows the type check and defers to
 * the area comparison, and the hash wraps the base hash once.
 */
namespace OblaRa.Pilot.Recipe
{
    public class BatchAveragePointRecipe : BatchAreaMeasurementRecipe
    {
        public override bool Equals(object obj)
        {
            if (!(obj is BatchAveragePointRecipe recipe)) return false;
            if (!base.Equals(recipe)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return unchecked(17 * 23 + base.GetHashCode());
        }
    }
}
