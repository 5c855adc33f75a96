/*
 * Reference-target measurement recipe that adds no fields, so equality comes entirely from Name,
 * Roi and ReferenceTarget. Its hash is the base hash folded once more.
 */
namespace OblaRa.Pilot.Recipe
{
    public class StepMeasurementRecipe : ReferenceTargetMeasurementRecipe
    {
        public override bool Equals(object obj)
        {
            if (!(obj is StepMeasurementRecipe another))
            {
                return false;
            }
            
            if (!base.Equals(another))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();

            return ret;
        }
    }
}
