/// <summary>
/// Text of the program's hidden string table, looked up by id. The table itself is not part of
/// the code base, so each id stands for its own text.
/// </summary>
internal static class StringTableLoader
{
    public static string GetString(int id)
    {
        return id.ToString();
    }
}
