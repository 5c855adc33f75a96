using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    /// <summary>
    /// The kneepoint subtype is listed for XmlSerializer.
    /// </summary>
    [XmlInclude(typeof(BatchKneepointRecipe))]
    public class BatchProfileMeasurementRecipe : BatchMeasurementRecipe
    {
        public BatchProfile BatchProfile { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is BatchProfileMeasurementRecipe recipe)) return false;
            if (!Equals(BatchProfile, recipe.BatchProfile)) return false;
            if (!base.Equals(recipe)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = unchecked(17 * 23 + (BatchProfile?.GetHashCode() ?? 0));
            hashCode = hashCode * 23 + base.GetHashCode();
            return hashCode;
        }
    }
}
