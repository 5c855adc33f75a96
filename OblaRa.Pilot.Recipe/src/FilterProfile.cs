/*
 * Profile filter settings: a filter kind from the nested enum, a length, a post-filter length and
 * a limit on deviation from the average. They are compared by value and mixed into a hash.
 */
namespace OblaRa.Pilot.Recipe
{
    using System;
    using System.Xml.Serialization;

    public class FilterProfile
    {
        public enum FilterType
        {
            None,
            Cutoff
        }

        [XmlAttribute] public FilterType Type { get; set; }
        [XmlAttribute] public double Length { get; set; }
        [XmlAttribute] public int PostFilterLength { get; set; }
        [XmlAttribute] public double MaxFromAverage { get; set; }

        public override bool Equals(object obj)
        {
            FilterProfile other = obj as FilterProfile;

            // Against null or another type this returns false, because a plain enum never equals
            // the lifted null. That keeps the later other.MaxFromAverage from being read on null.
            if (this.Type != other?.Type) return false;
            if (this.PostFilterLength != other?.PostFilterLength) return false;
            // MaxFromAverage uses a 0.01 tolerance, while Length below must match exactly.
            if (Math.Abs(this.MaxFromAverage - other.MaxFromAverage) > 0.01) return false;
            if (other != null && this.Length.CompareTo(other.Length) != 0) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + this.Type.GetHashCode();
            hash = (hash * 23) + this.PostFilterLength.GetHashCode();
            hash = (hash * 23) + this.Length.GetHashCode();
            hash = (hash * 23) + this.MaxFromAverage.GetHashCode();
            return hash;
        }
    }
}
