/*
 * CSV output settings with a level and a number precision, compared and hashed together with the
 * base output's fields.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class CSVOut : Out
    {
        [XmlAttribute]
        public int Level { get; set; }

        /// <summary>
        /// Precision starts at 2 on construction and stays 2 when the XML leaves the attribute out;
        /// Level starts at 0.
        /// </summary>
        [XmlAttribute]
        public int Precision { get; set; } = 2;

        public override bool Equals(object obj)
        {
            CSVOut other = obj as CSVOut;

            if (other == null) return false;
            if (this.Level != other.Level) return false;
            if (this.Precision != other.Precision) return false;
            if (!base.Equals(other)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + base.GetHashCode();
            hash = (hash * 23) + this.Level.GetHashCode();
            hash = (hash * 23) + this.Precision.GetHashCode();
            return hash;
        }
    }
}
