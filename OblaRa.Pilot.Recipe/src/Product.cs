/*
 * Holds two delay values of a product as XML attributes and compares both exactly.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class Product
    {
        [XmlAttribute]
        public double ChangeDelay { get; set; }
        
        [XmlAttribute]
        public double ChangeDelayNoMovement { get; set; }

        #region Object

        public override bool Equals(object obj)
        {
            // double.CompareTo returns 0 for equal values and also for two NaNs, so NaN delays
            // compare equal.
            if (!(obj is Product another) || this.ChangeDelay.CompareTo(another.ChangeDelay) != 0)
            {
                return false;
            }
            
            // obj was already matched above, so only the second delay decides here.
            if (!(obj is Product anotherNoMovement) || this.ChangeDelayNoMovement.CompareTo(anotherNoMovement.ChangeDelayNoMovement) != 0)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hash = 17;
            hash = hash * 23 + ChangeDelay.GetHashCode();
            hash = hash * 23 + ChangeDelayNoMovement.GetHashCode();
            return hash;
        }

        #endregion //Object
    }
}
