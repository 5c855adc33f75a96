/*
 * File output path and retention day count, compared by value. A null or foreign object fails at
 * the DaysStored check at the latest, because the lifted comparison of an int with null is
 * unequal.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class FileOutput
    {
        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public int DaysStored { get; set; }

        public override bool Equals(object obj)
        {
            FileOutput other = obj as FileOutput;

            if (this.Path != other?.Path) return false;
            if (this.DaysStored != other?.DaysStored) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + (this.Path?.GetHashCode() ?? 0);
            hash = (hash * 23) + this.DaysStored.GetHashCode();
            return hash;
        }
    }
}
