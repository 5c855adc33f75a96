/*
 * Holds two operand names and an operator for a combining step built on OperandRecipe, with
 * value-based Equals and GetHashCode.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class ArithmeticLogicUnitRecipe : OperandRecipe
    {
        /// <summary>
        /// Without XmlAttribute, XmlSerializer writes Operand1 and Operand2 as child elements
        /// rather than attributes.
        /// </summary>
        public string Operand1 { get; set; }

        public string Operand2 { get; set; }

        [XmlAttribute]
        public Operator Operator { get; set; }
        public override bool Equals(object obj)
        {
            if (!(obj is ArithmeticLogicUnitRecipe recipe)) return false;
            if (!base.Equals(recipe)) return false;
            // Both operands must be non-null on this instance.
            if (!Operand1.Equals(recipe.Operand1)) return false;
            if (!Operand2.Equals(recipe.Operand2)) return false;
            if (!Operator.Equals(recipe.Operator)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The base hash seeds the fold, and null operands add 0.
            var hashCode = unchecked(17 * 23 + base.GetHashCode());
            hashCode = hashCode * 23 + (Operand1?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (Operand2?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + Operator.GetHashCode();
            return hashCode;
        }
    }
}
