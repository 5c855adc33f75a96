/*
 * Area measurement that names a module, a function and a number of outputs, and adds them to the
 * area equality and hashing. BatchParameters.RemoveMatlabMeasurements selects entries by this
 * type.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class BatchMatlabMeasurement : BatchAreaMeasurementRecipe
    {
        [XmlAttribute]
        public string ModuleName { get; set; }

        [XmlAttribute]
        public string FunctionName { get; set; }

        [XmlAttribute]
        public int NumberOfOutputs { get; set; }
        public override bool Equals(object obj)
        {
            // Input, module and function compare by string value and the output count by number.
            // Only then are the area and base fields checked.
            if (!(obj is BatchMatlabMeasurement recipe)) return false;
            if (Input != recipe?.Input) return false;
            if (ModuleName != recipe?.ModuleName) return false;
            if (FunctionName != recipe?.FunctionName) return false;
            if (NumberOfOutputs != recipe?.NumberOfOutputs) return false;
            if (!base.Equals(recipe)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // The recipe's own fields seed the hash and the area hash is folded in last. Input
            // enters through the base hash.
            var hashCode = unchecked(17 * 23 + (ModuleName?.GetHashCode() ?? 0));
            hashCode = hashCode * 23 + (FunctionName?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + NumberOfOutputs.GetHashCode();
            hashCode = hashCode * 23 + base.GetHashCode();
            return hashCode;
        }
    }
}
