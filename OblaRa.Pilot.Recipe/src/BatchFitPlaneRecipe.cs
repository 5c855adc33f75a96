/*
 * Area measurement that carries a list of point names, with equality and hashing layered on the
 * area comparison.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchFitPlaneRecipe : BatchAreaMeasurementRecipe
    {
        /// <summary>
        /// Starts as an empty list, so a fresh recipe can take points with Add at once.
        /// </summary>
        [XmlAttribute]
        public List<string> Points = new List<string>();

        public override bool Equals(object obj)
        {
            if (!(obj is BatchFitPlaneRecipe recipe)) return false;
            if (recipe.Points != Points) return false;
            if (!base.Equals(recipe)) return false;
            return true;

        }

        public override int GetHashCode()
        {
            var hashCode = unchecked(17 * 23 + base.GetHashCode());
            hashCode = hashCode * 23 + (Points?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
