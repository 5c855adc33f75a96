/*
 * Profile-based batch measurement holding a line distance threshold, a minimum intensity, a Dir
 * value and two Roi regions, ReferenceTarget and Roi. Its equality and hashing extend the profile
 * comparison with these settings.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchKneepointRecipe : BatchProfileMeasurementRecipe
    {
        [XmlAttribute]
        public double LineDistanceThreshold { get; set; }

        [XmlAttribute]
        public int MinIntensity { get; set; }

        [XmlAttribute]
        public Dir Dir { get; set; }

        public Roi ReferenceTarget { get; set; }

        public Roi Roi { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is BatchKneepointRecipe recipe)) return false;
            if (!base.Equals(recipe)) return false;

            // The threshold passes only when the two values differ by at most double.Epsilon,
            // which in practice means exact equality. The scalar checks run before the region
            // comparisons.
            if (Math.Abs(LineDistanceThreshold - recipe.LineDistanceThreshold) > double.Epsilon) return false;
            if (recipe.Dir != Dir) return false;
            if (recipe.MinIntensity != MinIntensity) return false;
            // ReferenceTarget and Roi must be non-null on this instance.
            if (!ReferenceTarget.Equals(recipe.ReferenceTarget)) return false;
            if (!Roi.Equals(recipe.Roi)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Null regions add 0, so a recipe without regions can still be hashed.
            var hashCode = unchecked(17 * 23 + base.GetHashCode());
            hashCode = hashCode * 23 + LineDistanceThreshold.GetHashCode();
            hashCode = hashCode * 23 + Dir.GetHashCode();
            hashCode = hashCode * 23 + MinIntensity.GetHashCode();
            hashCode = hashCode * 23 + (ReferenceTarget?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (Roi?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
