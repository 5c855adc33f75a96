/*
 * Extends the reference-target measurement recipe with a line distance threshold, a minimum
 * intensity and a direction, all stored as XML attributes. Equals first defers to the base chain,
 * which compares Name, Roi and ReferenceTarget, and then checks its own three values. GetHashCode
 * folds the base hash with the same three values.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class KneepointMeasurementRecipe : ReferenceTargetMeasurementRecipe
    {
        [XmlAttribute]
        public double LineDistanceThreshold { get; set; }

        [XmlAttribute]
        public int MinIntensity { get; set; }

        [XmlAttribute]
        public Dir Dir { get; set; }
        
        public override bool Equals(object obj)
        {
            if (!(obj is KneepointMeasurementRecipe another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            // Double.Epsilon is the smallest positive double, so the thresholds must match to the
            // last representable step, which is in effect exact equality.
            if (Math.Abs(LineDistanceThreshold - another.LineDistanceThreshold) > Double.Epsilon)
            {
                return false;
            }

            if (another.Dir != Dir)
            {
                return false;
            }

            if (another.MinIntensity != MinIntensity)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();
            ret = ret * 23 + LineDistanceThreshold.GetHashCode();
            ret = ret * 23 + Dir.GetHashCode();
            ret = ret * 23 + MinIntensity.GetHashCode();

            return ret;
        }
    }
}
