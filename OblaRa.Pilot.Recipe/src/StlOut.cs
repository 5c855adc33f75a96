/*
 * Output type with an Accuracy setting. Two are equal when their Names match and their accuracies
 * lie within 0.01 of each other, for example 0.50 and 0.505.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class StlOut : Out
    {
        [XmlAttribute]
        public double Accuracy { get; set; }

        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is StlOut another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }
            
            const double delta = 0.01;
            
            if (Math.Abs(Accuracy - another.Accuracy) > delta)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hash = 17;
            hash = hash * 23 + base.GetHashCode();
            // Because += adds the running value once more, this step yields hash times 24 plus
            // Accuracy's hash.
            hash += hash * 23 + Accuracy.GetHashCode();

            return hash;
        }

        #endregion //Object
    }
}
