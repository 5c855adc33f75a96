/*
 * Rounding choices are bounded by kFirstRoundingMethod (0) and kLastRoundingMethod (1). The value
 * -1 marks an invalid method, and a default value means significant digits.
 */
namespace mountainsLib
{
    public enum RoundingMethod
    {
        kFirstRoundingMethod = 0,
        kInvalidRoundingMethod = -1,
        kLastRoundingMethod = 1,
        kRoundUsingDecimals = 1,
        kRoundUsingSignificantDigits = 0
    }
}
