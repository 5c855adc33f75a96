/*
 * Describes an averaging step over a location range of one operand, as an OperandRecipe whose four
 * settings XmlSerializer writes as attributes. Equals and GetHashCode give it value semantics on
 * top of the base comparison.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class ArithmeticAverageRecipe : OperandRecipe
    {
        [XmlAttribute]
        public double StartLocation { get; set; }

        [XmlAttribute]
        public double EndLocation { get; set; }

        [XmlAttribute]
        public string Operand { get; set; }

        [XmlAttribute]
        public ArithmeticAverageType Mode { get; set; }
        /// <summary>
        /// Base fields are checked first. The two locations pass only when they differ by at most
        /// double.Epsilon, so in practice they must match exactly: 1.0 and 1.0000001 compare
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ArithmeticAverageRecipe recipe)) return false;
            if (!base.Equals(recipe)) return false;
            // Operand must be non-null on this instance.
            if (!Operand.Equals(recipe.Operand)) return false;
            if (Math.Abs(StartLocation - recipe.StartLocation) > double.Epsilon) return false;
            if (recipe.Mode != Mode) return false;
            if (Math.Abs(EndLocation - recipe.EndLocation) > double.Epsilon) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The base hash seeds the fold and each field is added with multiplier 23. A null
            // Operand adds 0.
            var hashCode = unchecked(17 * 23 + base.GetHashCode());
            hashCode = hashCode * 23 + StartLocation.GetHashCode();
            hashCode = hashCode * 23 + EndLocation.GetHashCode();
            hashCode = hashCode * 23 + (Operand?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + Mode.GetHashCode();
            return hashCode;
        }
    }
}
