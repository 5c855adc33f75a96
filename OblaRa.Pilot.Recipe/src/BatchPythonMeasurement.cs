/*
 * Recipe for a batch area measurement that adds three Python settings (a script file, an
 * interpreter and a function name), stored as XML attributes. Equals and GetHashCode compare and
 * mix those strings first, then defer to the base recipe.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    public class BatchPythonMeasurement : BatchAreaMeasurementRecipe
    {
        [XmlAttribute] public string PythonFile { get; set; }
        [XmlAttribute] public string PythonExe { get; set; }
        [XmlAttribute] public string PythonFunction { get; set; }

        public override bool Equals(object obj)
        {
            BatchPythonMeasurement other = obj as BatchPythonMeasurement;

            // Strings compare by value with ordinal rules. When obj is missing or of another type,
            // each other?. reads null, so any field that is set already fails here.
            if (this.PythonFile != other?.PythonFile) return false;
            if (this.PythonExe != other?.PythonExe) return false;
            if (this.PythonFunction != other?.PythonFunction) return false;
            if (!base.Equals(other)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + (this.PythonFile?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.PythonExe?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.PythonFunction?.GetHashCode() ?? 0);
            hash = (hash * 23) + base.GetHashCode();
            return hash;
        }
    }
}
