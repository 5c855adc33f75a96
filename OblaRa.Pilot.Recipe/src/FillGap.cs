/*
 * Gap filling settings: a type name, a fill value and a maximum gap width, held as XML attributes
 * and compared field by field.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class FillGap
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public double Value { get; set; }
        [XmlAttribute] public double MaxWidth { get; set; }

        public override bool Equals(object obj)
        {
            FillGap other = obj as FillGap;

            if (this.Type != other?.Type) return false;
            // CompareTo treats two NaN values as equal, unlike ==, so a NaN read from XML still
            // equals itself here.
            if (other != null && this.Value.CompareTo(other.Value) != 0) return false;
            if (other != null && this.MaxWidth.CompareTo(other.MaxWidth) != 0) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + this.Value.GetHashCode();
            hash = (hash * 23) + this.MaxWidth.GetHashCode();
            hash = (hash * 23) + this.Value.GetHashCode();
            return hash;
        }
    }
}
