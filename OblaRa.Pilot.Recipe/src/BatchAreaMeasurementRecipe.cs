/*
 * Base for batch measurements restricted to a rectangular area, with Equals and GetHashCode that
 * add RectArea to the inherited comparison. The XmlInclude list registers the listed subtypes so
 * XmlSerializer can write and read them when they are held as this type or a base type.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    [XmlInclude(typeof(BatchRoughnessRecipe))]
    [XmlInclude(typeof(BatchPythonMeasurement))]
    [XmlInclude(typeof(BatchMatlabMeasurement))]
    [XmlInclude(typeof(BatchEdgeRecipe))]
    [XmlInclude(typeof(BatchAveragePointRecipe))]
    [XmlInclude(typeof(BatchFitPlaneRecipe))]
    [XmlInclude(typeof(BatchTemplateMatchRecipe))]
    public class BatchAreaMeasurementRecipe : BatchMeasurementRecipe
    {
        public RectArea RectArea { get; set; }

        /// <summary>
        /// RectArea is compared before the base fields. The chain ends in BatchMeasurementRecipe,
        /// which compares Name, Input and both corrections.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is BatchAreaMeasurementRecipe recipe)) return false;
            // RectArea must be non-null on this instance before it is compared.
            if (!RectArea.Equals(recipe.RectArea)) return false;
            if (!base.Equals(recipe)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = unchecked(17 * 23 + (RectArea?.GetHashCode() ?? 0));
            hashCode = hashCode * 23 + base.GetHashCode();
            return hashCode;
        }
    }
}
