/*
 * Base for measurement recipes that adds a Roi to the inherited Name. The XmlInclude list lets
 * XmlSerializer write and read the five subclasses where a MeasurementRecipe is declared, as for
 * the keys of Recipe.Measurements.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    [XmlInclude(typeof(ReferenceTargetMeasurementRecipe))]
    [XmlInclude(typeof(KneepointMeasurementRecipe))]
    [XmlInclude(typeof(StepMeasurementRecipe))]
    [XmlInclude(typeof(PredefinedMeasurementRecipe))]
    [XmlInclude(typeof(SurfaceOffsetMeasurementRecipe))]
    public class MeasurementRecipe : OperandRecipe
    {
        public Roi Roi { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is MeasurementRecipe another))
            {
                return false;
            }

            // Roi equality covers its statistics type, minimum point count and four positions.
            if (!Roi.Equals(another.Roi))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            // Only Roi feeds this hash, and a null Roi adds 0.
            ret = ret * 23 + (Roi?.GetHashCode() ?? 0);

            return ret;
        }
    }
}
