/*
 * Root of the batch measurement recipes and key type of BatchParameters.BatchMeasurements. It
 * holds a name, an input and two correction strings, registers the area and profile branches for
 * XmlSerializer, and defines the equality and hash that subclasses build on.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    [XmlInclude(typeof(BatchAreaMeasurementRecipe))]
    [XmlInclude(typeof(BatchProfileMeasurementRecipe))]
    public class BatchMeasurementRecipe
    {
        [XmlAttribute]
        public string Name { get; set; }
        /// <summary>
        /// Input and both corrections default to empty so they hash without null. Name has no
        /// default and must be set before comparing.
        /// </summary>
        [XmlAttribute]
        public string Input { get; set; } = string.Empty;
        [XmlAttribute]
        public string CorrectionY { get; set; } = string.Empty;
        [XmlAttribute]
        public string CorrectionX { get; set; } = string.Empty;

        public override bool Equals(object obj)
        {
            // The pattern match rejects null and other types, and the string checks compare by
            // value. Name.Equals runs last, so it is reached only when the other three fields
            // already match. A null Name on the other recipe compares unequal.
            if (!(obj is BatchMeasurementRecipe r) || Input != r?.Input || CorrectionY != r?.CorrectionY ||
                CorrectionX != r?.CorrectionX || !Name.Equals(r.Name)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Name seeds the hash, and null fields add 0.
            var hashCode = unchecked(17 * 23 + (Name?.GetHashCode() ?? 0));
            hashCode = hashCode * 23 + (Input?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (CorrectionY?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (CorrectionX?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
