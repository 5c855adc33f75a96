/*
 * Measurement recipe that adds no fields; its equality and hash come wholly from
 * MeasurementRecipe.
 */
namespace OblaRa.Pilot.Recipe
{
    public class PredefinedMeasurementRecipe : MeasurementRecipe
    {
        /// <summary>
        /// The constructor is private, so instances are made only inside this class or by
        /// reflection. Each instance starts with a new Roi whose values are all zero.
        /// </summary>
        private PredefinedMeasurementRecipe()
        {
            Roi = new Roi();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PredefinedMeasurementRecipe another))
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
