/*
 * Output type with no fields of its own. It equals only another CalibratorOut whose base output
 * fields match, and its hash wraps the base hash.
 */
namespace OblaRa.Pilot.Recipe
{
    public class CalibratorOut : Out
    {
        public override bool Equals(object obj)
        {
            CalibratorOut other = obj as CalibratorOut;

            if (other == null) return false;
            if (!base.Equals(other)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + base.GetHashCode();
            return hash;
        }
    }
}
