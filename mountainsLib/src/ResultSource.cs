/*
 * Marks where a result comes from; 0 means unknown, so a default-initialized value reads as
 * unknown.
 */
namespace mountainsLib
{
    public enum ResultSource
    {
        RESULT_FROM_OPERATOR = 2,
        RESULT_FROM_RESERVE = 1,
        RESULT_SOURCE_UNKNOWN = 0,
        TOLERANCE_ON_RESULT = 3
    }
}
