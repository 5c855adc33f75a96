/*
 * Operand recipe that adds a timing Mode to the inherited Name. Equals requires the same Name and
 * Mode. GetHashCode folds the base Name hash with Mode.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class PerformanceMeasurement : OperandRecipe
    {
        [XmlAttribute]
        public Mode Mode { get; set; }
        
        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is PerformanceMeasurement another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            // On an enum, Equals compares the underlying values, the same as ==.
            if (!Mode.Equals(another.Mode))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();
            ret = ret * 23 + Mode.GetHashCode();

            return ret;
        }

        #endregion //Object
    }
}
