/// <summary>
/// Fixed names of the application. The code shows no file names for the mirror flatness point
/// clouds, so each name is its key.
/// </summary>
internal static class AppConst
{
    public const string MirrorFlatnessPointCloudFile = "MirrorFlatnessPointCloudFile";

    public const string MirrorFlatnessSmoothPointCloudFile = "MirrorFlatnessSmoothPointCloudFile";
}
