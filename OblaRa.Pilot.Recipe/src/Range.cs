/*
 * Holds two pairs of start and end positions, all written as XML attributes. Equals compares the
 * four values in order with double.CompareTo, and GetHashCode folds them in that same order. Roi,
 * and through it XCorrection, inherit both methods.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class Range
    {
        [XmlAttribute]
        public double StartPosition { get; set; }

        [XmlAttribute]
        public double EndPosition { get; set; }
        
        [XmlAttribute]
        public double StartPosition2 { get; set; }

        [XmlAttribute]
        public double EndPosition2 { get; set; }
        
        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is Range another))
            {
                return false;
            }
            
            // CompareTo is an exact comparison with one exception: NaN.CompareTo(NaN) is 0, so two
            // ranges holding NaN at the same position still count as equal.
            if (this.StartPosition.CompareTo(another.StartPosition) != 0)
            {
                return false;
            }
            
            if (this.EndPosition.CompareTo(another.EndPosition) != 0)
            {
                return false;
            }
            
            if (this.StartPosition2.CompareTo(another.StartPosition2) != 0)
            {
                return false;
            }
            
            if (this.EndPosition2.CompareTo(another.EndPosition2) != 0)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hash = 17;
            // With all four positions at 0.0, whose hash is 0, the value runs 17, 391, 8993,
            // 206839, 4757297.
            hash = hash * 23 + StartPosition.GetHashCode();
            hash = hash * 23 + EndPosition.GetHashCode();
            hash = hash * 23 + StartPosition2.GetHashCode();
            hash = hash * 23 + EndPosition2.GetHashCode();
            
            return hash;
        }

        #endregion //Object
    }
}
