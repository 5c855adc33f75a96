/*
 * Bitmap output settings: an integer range start and height, plus a colour value for points
 * without a measurement. These are compared after the base output's fields and mixed into the hash
 * in that same order.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class BmpOut : Out
    {
        [XmlAttribute]
        public int RangeStart { get; set; }

        [XmlAttribute]
        public int RangeHeight { get; set; }

        [XmlAttribute]
        public int NotMeasuredColor { get; set; } = 12582656;

        public override bool Equals(object obj)
        {
            BmpOut other = obj as BmpOut;

            if (other == null) return false;
            if (!base.Equals(other)) return false;
            if (this.NotMeasuredColor != other.NotMeasuredColor) return false;
            if (this.RangeStart != other.RangeStart) return false;
            if (this.RangeHeight != other.RangeHeight) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + base.GetHashCode();
            hash = (hash * 23) + this.NotMeasuredColor.GetHashCode();
            hash = (hash * 23) + this.RangeStart.GetHashCode();
            hash = (hash * 23) + this.RangeHeight.GetHashCode();
            return hash;
        }
    }
}
