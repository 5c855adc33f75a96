/*
 * Area measurement that adds an edge direction string, stored as an XML attribute and included in
 * equality and hashing.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchEdgeRecipe : BatchAreaMeasurementRecipe
    {
        [XmlAttribute]
        public string EdgeDirection { get; set; }
        /// <summary>
        /// EdgeDirection is compared by string value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is BatchEdgeRecipe recipe)) return false;
            if (EdgeDirection != recipe?.EdgeDirection) return false;
            if (!base.Equals(recipe)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The direction hash seeds the fold ahead of the area hash, in the same order that
            // Equals checks them.
            var hashCode = unchecked(17 * 23 + (EdgeDirection?.GetHashCode() ?? 0));
            hashCode = hashCode * 23 + base.GetHashCode();
            return hashCode;

        }
    }
}
