/*
 * Root of the operand recipes. Each operand carries a Name that is compared by ordinal string
 * equality. The XmlInclude list lets XmlSerializer handle the derived types wherever an
 * OperandRecipe is declared, such as the keys of Recipe.Alus.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    [XmlInclude(typeof(ArithmeticLogicUnitRecipe))]
    [XmlInclude(typeof(MeasurementRecipe))]
    [XmlInclude(typeof(ArithmeticAverageRecipe))]
    [XmlInclude(typeof(ScalarRecipe))]
    [XmlInclude(typeof(PerformanceMeasurement))]
    public class OperandRecipe
    {
        [XmlAttribute]
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is OperandRecipe another))
            {
                return false;
            }

            if (Name != another.Name)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            // A null Name adds 0. In the default unchecked context, overflow from the 23
            // multiplier wraps around.
            ret = ret * 23 + (Name?.GetHashCode() ?? 0);

            return ret;
        }
    }
}
