/// <summary>
/// Stands in for the library's hidden string table, which is not shipped: returns the id as text.
/// </summary>
internal static class ResourceLoader
{
    internal static string GetString(int id)
    {
        return id.ToString();
    }
}
