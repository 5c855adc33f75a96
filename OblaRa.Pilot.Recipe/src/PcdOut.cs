/*
 * Output type with no settings of its own. Equality depends only on the inherited Name, and the
 * hash is that Name hash folded once more with 17 and 23.
 */
namespace OblaRa.Pilot.Recipe
{
    public class PcdOut : Out
    {
        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is PcdOut another))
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

        #endregion //Object
    }
}
