/*
 * These are distinct mask codes, not bit flags: 4 | 5 gives 5, so values are compared, not
 * combined.
 */
namespace mountainsLib
{
    public enum MaskFlags
    {
        kFCMaskBaseLine = 7,
        kFCMaskEvents = 6,
        kFCMaskSlope = 5,
        kMaskContour = 4,
        kMaskDisable = 0x16,
        kMaskEnable = 9
    }
}
