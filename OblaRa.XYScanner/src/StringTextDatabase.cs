/// <summary>
/// Texts looked up by their id; the text database is not part of the code base, so each id stands
/// for its own text.
/// </summary>
internal static class StringTextDatabase
{
    public static string GetTextById(string id)
    {
        return id;
    }
}
