/*
 * Batch area recipe that adds one template file path. Two recipes are equal when their paths match
 * by ordinal string comparison and the base recipe's fields match; the hash mixes in the path
 * (zero when null) and then the base hash.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class BatchTemplateMatchRecipe : BatchAreaMeasurementRecipe
    {
        [XmlAttribute] public string TemplateFile { get; set; }

        public override bool Equals(object obj)
        {
            BatchTemplateMatchRecipe other = obj as BatchTemplateMatchRecipe;

            if (other == null) return false;
            if (this.TemplateFile != other?.TemplateFile) return false;
            if (!base.Equals(other)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + (this.TemplateFile?.GetHashCode() ?? 0);
            hash = (hash * 23) + base.GetHashCode();
            return hash;
        }
    }
}
