/// <summary>
/// Translated texts looked up by key; the translations are not part of the code base, so each key
/// stands for its own text.
/// </summary>
internal static class MultiLanguage
{
    public static string GetString(string key)
    {
        return key;
    }
}
