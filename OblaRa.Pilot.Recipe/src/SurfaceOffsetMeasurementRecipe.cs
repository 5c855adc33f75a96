/*
 * Reference-target measurement recipe with a surface type, a difference window and Max and Min
 * bounds. Equals requires the base chain and Type to match and each of the three doubles to lie
 * within 0.1 of the other's. GetHashCode, however, uses their exact values.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class SurfaceOffsetMeasurementRecipe : ReferenceTargetMeasurementRecipe
    {
        [XmlAttribute]
        public SurfaceType Type { get; set; }

        [XmlAttribute]
        public double MaxDiffWindow { get; set; }

        [XmlAttribute]
        public double Max { get; set; }

        [XmlAttribute]
        public double Min { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is SurfaceOffsetMeasurementRecipe another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }
            
            // One tolerance serves all three doubles: a Max of 2.00 matches 2.08 but not 2.15.
            const double delta = 0.1;
            if (Math.Abs(another.MaxDiffWindow - MaxDiffWindow) > delta)
            {
                return false;
            }

            // Type is compared exactly, as an enum value.
            if (another.Type != Type)
            {
                return false;
            }
            
            if (Math.Abs(another.Max - Max) > delta)
            {
                return false;
            }
            
            if (Math.Abs(another.Min - Min) > delta)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();
            ret = ret * 23 + MaxDiffWindow.GetHashCode();
            ret = ret * 23 + Type.GetHashCode();
            ret = ret * 23 + Max.GetHashCode();
            ret = ret * 23 + Min.GetHashCode();

            return ret;
        }
    }
}
