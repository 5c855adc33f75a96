/*
 * Top-level document holding a version number, a write time and one Recipe per head name, kept in
 * an XML file. ToXml stamps Timestamp and serializes the whole object graph with XmlSerializer,
 * and FromXml rebuilds a Setup from such a file.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using OblaRa.Pilot.Recipe.Utils;

namespace OblaRa.Pilot.Recipe
{
    public class Setup
    {
        /// <summary>
        /// Hidden from XmlSerializer and carried by VersionWrapper as an integer attribute named
        /// Version.
        /// </summary>
        [XmlIgnore]
        public Version Version { get; set; }

        [XmlAttribute(AttributeName = "Version")]
        public int VersionWrapper
        {
            get => (int) Version;
            set => Version = (Version) value;
        }
        
        [XmlAttribute]
        public DateTime Timestamp { get; set; }

        public SerializableDictionary<string, Recipe> Heads { get; set; }

        public Setup()
        {
            this.Heads = new SerializableDictionary<string, Recipe>();
        }

        #region Object
        public override bool Equals(object obj)
        {
            if (!(obj is Setup another))
            {
                return false;
            }

            // Timestamp is neither compared nor hashed, so writing the setup, which resets
            // Timestamp, leaves equality unchanged.
            if (Version != another.Version)
            {
                return false;
            }
            
            if (!Heads.Equals(another.Heads))
            {
                return false;
            }

            return true;
        }
        
        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + Version.GetHashCode();
            ret = ret * 23 + (Heads?.GetHashCode() ?? 0);

            return ret;
        }
        
        #endregion //Object
        
        public void ToXml(string file)
        {
            Timestamp = DateTime.Now;
            
            var serializer = new XmlSerializer(GetType());
            var settings = new XmlWriterSettings {Indent = true};
            // Disposing the writer at the end of the method flushes and closes the file.
            // XmlWriter.Create replaces any existing file.
            using var writer = XmlWriter.Create(file, settings);
            
            serializer.Serialize(writer,this);
        }

        public static Setup FromXml(string file)
        {
            var serializer = new XmlSerializer(typeof(Setup));
            using XmlReader reader = XmlReader.Create(file);
            // Failures while reading, including the key and value errors that
            // SerializableDictionary.ReadXml rethrows, reach the caller wrapped by XmlSerializer
            // in InvalidOperationException.
            return (Setup)serializer.Deserialize(reader);
        }
    }
}
