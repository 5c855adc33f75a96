/*
 * Describes one layer entry by name, layer index, Value and Filter, all written as XML attributes.
 * It is the key type of BatchParameters.Layers, so its Equals and GetHashCode decide which entries
 * count as the same layer.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchLayerParameters
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Layer { get; set; }

        [XmlAttribute]
        public Value Value { get; set; }

        [XmlAttribute]
        public Filter Filter { get; set; }
        public override bool Equals(object obj)
        {
            // After the type check, each of the four fields is compared with !=, and the name
            // compares by string value.
            if (!(obj is BatchLayerParameters recipe)) return false;
            if (Name != recipe?.Name) return false;
            if (Layer != recipe?.Layer) return false;
            if (Value != recipe?.Value) return false;
            if (Filter != recipe?.Filter) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = unchecked(17 * 23 + (Name?.GetHashCode() ?? 0));
            hashCode = hashCode * 23 + Layer.GetHashCode();
            hashCode = hashCode * 23 + Value.GetHashCode();
            hashCode = hashCode * 23 + Filter.GetHashCode();
            return hashCode;
        }
    }
}
