/*
 * Stitching settings holding a single value, MaxZCorrection, which defaults to 0.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class Stitching
    {
        public Stitching()
        {
        }

        [XmlAttribute]
        public double MaxZCorrection { get; set; } = 0;

        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is Stitching another))
            {
                return false;
            }
            
            // Values within 0.01 count as equal: 1.000 and 1.008 match, but 1.00 and 1.02 do not.
            const double delta = 0.01;
            
            if (Math.Abs(MaxZCorrection - another.MaxZCorrection) > delta)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hash = 17;
            hash = hash * 23 + MaxZCorrection.GetHashCode();

            return hash;
        }

        #endregion //Object
    }
}
