/*
 * Names a blob area on a layer, with an optional rectangle. BatchParameters.BlobAreas uses it as a
 * dictionary key, so its Equals and GetHashCode decide which entries count as the same key.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchBlobAreas
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Layer { get; set; }

        public RectArea RectArea { get; set; }
        public override bool Equals(object obj)
        {
            // Name and Layer are compared by string value. RectArea goes through the static
            // object.Equals, which accepts null on either side.
            var recipe = obj as BatchBlobAreas;
            if (Name != recipe?.Name) return false;
            if (Layer != recipe?.Layer) return false;
            if (recipe != null && !Equals(RectArea, recipe.RectArea)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = 17;
            // A null RectArea is left out of the hash.
            hashCode = hashCode * 23 + (Name?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (Layer?.GetHashCode() ?? 0);
            if (RectArea != null)
                hashCode = hashCode * 23 + RectArea.GetHashCode();
            return hashCode;
        }
    }
}
