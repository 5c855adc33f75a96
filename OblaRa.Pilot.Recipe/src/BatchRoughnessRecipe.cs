/*
 * Batch area recipe for roughness that adds a correction name and two height limits. The limits
 * are compared with a tolerance, and the result is combined with the base recipe's equality and
 * hash.
 */
namespace OblaRa.Pilot.Recipe
{
    using System;
    using System.Xml.Serialization;

    public class BatchRoughnessRecipe : BatchAreaMeasurementRecipe
    {
        [XmlAttribute] public string Correction { get; set; }
        [XmlAttribute] public double MaxHeight { get; set; }
        [XmlAttribute] public double MaxDepth { get; set; }

        public override bool Equals(object obj)
        {
            BatchRoughnessRecipe other = obj as BatchRoughnessRecipe;

            if (other == null) return false;
            if (this.Correction != other?.Correction) return false;
            // Heights within 0.01 count as equal: 5.000 against 5.008 passes, while 5.000 against
            // 5.020 returns false.
            if (Math.Abs(this.MaxHeight - other.MaxHeight) > 0.01) return false;
            if (Math.Abs(this.MaxDepth - other.MaxDepth) > 0.01) return false;
            if (!base.Equals(other)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;

            // A null Correction leaves the running hash unchanged instead of mixing in zero.
            if (this.Correction != null)
            {
                hash = (hash * 23) + this.Correction.GetHashCode();
            }

            hash = (hash * 23) + this.MaxDepth.GetHashCode();
            hash = (hash * 23) + this.MaxHeight.GetHashCode();
            hash = (hash * 23) + base.GetHashCode();
            return hash;
        }
    }
}
