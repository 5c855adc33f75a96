/*
 * Measurement recipe with a second region, ReferenceTarget, besides the inherited Roi; the
 * Kneepoint, Step and SurfaceOffset recipes build on it. Equals checks Name and Roi through the
 * base before ReferenceTarget. The hash adds ReferenceTarget's hash, or 0 when it is null, to the
 * base hash.
 */
namespace OblaRa.Pilot.Recipe
{
    public class ReferenceTargetMeasurementRecipe : MeasurementRecipe
    {
        public Roi ReferenceTarget { get; set; }
        
        public override bool Equals(object obj)
        {
            if (!(obj is ReferenceTargetMeasurementRecipe another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            if (!ReferenceTarget.Equals(another.ReferenceTarget))
            {
                return false;
            }
            
            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();
            ret = ret * 23 + (ReferenceTarget?.GetHashCode() ?? 0);
            
            return ret;
        }
    }
}
