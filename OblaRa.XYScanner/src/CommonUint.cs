/// <summary>
/// Default custom colour scale of the settings: the five stop colours and offsets that
/// ColorSchemeViewModel starts its even stops with, separated by semicolons as ParseColors and
/// ParseOffsets read them.
/// </summary>
internal static class CommonUint
{
    public const string Default = "#FF0000FF;#FF008000;#FFFFFF00;#FFFFA500;#FFFF0000";

    public const string DefaultRanges = "20;40;60;80;100";
}
