/*
 * Holds a straight profile line from a start point to an end point with a width, all as double XML
 * attributes, with equality and hashing over the five values.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchProfile
    {
        [XmlAttribute]
        public double StartX { get; set; }

        [XmlAttribute]
        public double StartY { get; set; }

        [XmlAttribute]
        public double EndX { get; set; }

        [XmlAttribute]
        public double EndY { get; set; }

        [XmlAttribute]
        public double Width { get; set; }
        public override bool Equals(object obj)
        {
            // A null or other-type argument never counts as equal.
            var recipe = obj as BatchProfile;
            if (recipe == null) return false;
            // Each value passes only when the difference is at most double.Epsilon, the smallest
            // positive double, so in practice values must match exactly: 0.1 + 0.2 compared with
            // 0.3 already fails.
            if (recipe != null && Math.Abs(StartX - recipe.StartX) > double.Epsilon) return false;
            if (recipe != null && Math.Abs(StartY - recipe.StartY) > double.Epsilon) return false;
            if (recipe != null && Math.Abs(EndX - recipe.EndX) > double.Epsilon) return false;
            if (recipe != null && Math.Abs(EndY - recipe.EndY) > double.Epsilon) return false;
            if (recipe != null && Math.Abs(Width - recipe.Width) > double.Epsilon) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The five doubles fold in with seed 17 and multiplier 23, in the same order that
            // Equals checks them.
            var hashCode = unchecked(17 * 23 + StartX.GetHashCode());
            hashCode = hashCode * 23 + StartY.GetHashCode();
            hashCode = hashCode * 23 + EndX.GetHashCode();
            hashCode = hashCode * 23 + EndY.GetHashCode();
            hashCode = hashCode * 23 + Width.GetHashCode();
            return hashCode;
        }
    }
}
