/*
 * Fifteen operator names. XmlSerializer writes each by name, and declaration order fixes their
 * integer values.
 */
namespace OblaRa.Pilot.Recipe
{
    public enum Operator
    {
        Sum,
        Subtract,
        Multiply,
        Divide,
        LessThan,
        GreaterThan,
        Max,
        Min,
        ConvertToPixels,
        Sin,
        Cos,
        ATan,
        AbsCos,
        ConvertZToPixels,
        IsValid
    }
}
