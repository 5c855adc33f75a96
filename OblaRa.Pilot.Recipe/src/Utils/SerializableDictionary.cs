/*
 * Dictionary that XmlSerializer can read and write through IXmlSerializable. Each entry becomes a
 * KeyValuePair element holding Key and Value elements, and each of these contains the item as
 * serialized for the declared TKey or TValue. ReadXml adds entries to whatever the dictionary
 * already holds and stops at the enclosing end tag. WriteXml emits only the entries, leaving the
 * outer element to the caller. Equals compares entries rather than references.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe.Utils
{
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region IXmlSerializable Members
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // These serializers use the declared types, so derived keys or values load only when
            // registered on those types, as the XmlInclude lists do.
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // IsEmptyElement must be read before Read moves past the start tag. An empty element
            // has no end tag, so after consuming it the method returns with nothing added.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Each pass consumes one KeyValuePair element, and the loop ends at the enclosing end
            // tag.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement(ElementName.Item);

                reader.ReadStartElement(ElementName.Key);
                TKey key;
                try
                {
                    key = (TKey)keySerializer.Deserialize(reader);
                }
                catch(Exception e)
                {
                    _logger.Error("Cannot read key from XML file. " + e.Message);
                    // On a failure the dictionary is emptied, the error is logged and the exception
                    // is rethrown. The reader may be left part-way through the element.
                    Clear();
                    throw;
                }
                reader.ReadEndElement();

                reader.ReadStartElement(ElementName.Value);
                TValue value;
                try
                {
                    value = (TValue)valueSerializer.Deserialize(reader);
                }
                catch(Exception e)
                {
                    _logger.Error("Cannot read value XML file. " + e.Message);
                    Clear();
                    throw;
                }

                try
                {
                    // Unlike the key and value failures, a failure on the Value end tag is logged
                    // and clears the dictionary but is not rethrown. The caller then sees an empty
                    // dictionary, with the reader left where it stopped.
                    reader.ReadEndElement();
                }
                catch(Exception e)
                {
                    _logger.Error("Cannot read end element of XML file. " + e.Message);
                    Clear();
                    return;
                }

                // Add throws if the key is already present, so a duplicate key in the file aborts
                // the read.
                Add(key, value);

                reader.ReadEndElement();
                // MoveToContent skips whitespace and comments, so the loop test sees the next
                // element or the end tag.
                reader.MoveToContent();
            }
            // Consumes the enclosing end tag so the outer serializer continues after this element.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (var kvp in this)
            {
                writer.WriteStartElement(ElementName.Item);

                writer.WriteStartElement(ElementName.Key);
                // Serializing through the declared type makes a derived key carry an xsi:type
                // attribute, which ReadXml needs to restore it.
                keySerializer.Serialize(writer, kvp.Key);
                writer.WriteEndElement();

                writer.WriteStartElement(ElementName.Value);
                var value = kvp.Value;
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        #endregion
        #region Object
        public override bool Equals(object obj)
        {
            if (!(obj is SerializableDictionary<TKey, TValue> another))
            {
                return false;
            }

            // Keys are unique, so with equal counts, finding every entry of this dictionary in the
            // other means both hold the same entries.
            if (Count != another.Count)
            {
                return false;
            }

            // Except removes each pair that has an equal key-value pair in the other dictionary;
            // any pair left over has no counterpart.
            var except = this.Except(another);
            var exceptEnumerable = except.ToList();
            
            if (exceptEnumerable.Any())
            {
                return false;
            }

            return true;
        }
        
        public override int GetHashCode()
        {
            var hash = 17;
            
            foreach (var x in this)
            {
                var key = x.Key;
                var value = x.Value;
                
                // Dictionary forbids null keys, so only the value needs a null check; a null value
                // adds 0.
                hash = hash * 23 + key.GetHashCode();
                hash = hash * 23 + (value?.GetHashCode() ?? 0);
            }
            
            return hash;
        }

        #endregion
        
        #region Fields

        /// <summary>
        /// One NLog logger per dictionary, used only by ReadXml.
        /// </summary>
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private static class ElementName
        {
            public const string Item = "KeyValuePair";
            public const string Key = "Key";
            public const string Value = "Value";
        }

        #endregion // Fields
    }
}
