/*
 * Point cloud output format and debug level, compared by value. Against null or another type,
 * Equals returns false, because other?.DebugPointLevel is then null and an int never equals null.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class CloudOutput
    {
        [XmlAttribute]
        public string Format { get; set; }

        [XmlAttribute]
        public int DebugPointLevel { get; set; }

        public override bool Equals(object obj)
        {
            CloudOutput other = obj as CloudOutput;

            if (this.Format != other?.Format) return false;
            if (this.DebugPointLevel != other?.DebugPointLevel) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + (this.Format?.GetHashCode() ?? 0);
            hash = (hash * 23) + this.DebugPointLevel.GetHashCode();
            return hash;
        }
    }
}
