/*
 * Rectangle given by Left, Right, Top and Bottom plus a PixelUnit flag, all stored as XML
 * attributes. Equals demands all four edges within Double.Epsilon of each other, which is in
 * effect exact, and the same unit flag. GetHashCode folds the five values in the same order.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class RectArea
    {
        [XmlAttribute]
        public double Left { get; set; }
        
        [XmlAttribute]
        public double Right { get; set; }
        
        [XmlAttribute]
        public double Top { get; set; }
        
        [XmlAttribute]
        public double Bottom { get; set; }
        
        [XmlAttribute]
        public bool PixelUnit { get; set; } // whether the units of this parameter is pixel
        
        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is RectArea another))
            {
                return false;
            }

            // Double.Epsilon is about 4.9e-324, so 1.0 and 1.0000001, for example, differ by far
            // more than that and are unequal.
            if (Math.Abs(Left - another.Left) > double.Epsilon)
            {
                return false;
            }
            
            if (Math.Abs(Right - another.Right) > double.Epsilon)
            {
                return false;
            }
            
            if (Math.Abs(Top - another.Top) > double.Epsilon)
            {
                return false;
            }
            
            if (Math.Abs(Bottom - another.Bottom) > double.Epsilon)
            {
                return false;
            }

            if (PixelUnit != another.PixelUnit)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hash = 17;
            hash = hash * 23 + Left.GetHashCode();
            hash = hash * 23 + Right.GetHashCode();
            hash = hash * 23 + Top.GetHashCode();
            hash = hash * 23 + Bottom.GetHashCode();
            // The flag's hash is 0 or 1. The same edges with PixelUnit set and unset therefore
            // always hash exactly one apart.
            hash = hash * 23 + PixelUnit.GetHashCode();
            return hash;
        }
        
        #endregion //Object
    }
}
