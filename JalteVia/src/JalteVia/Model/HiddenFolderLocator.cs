using System;
using System.IO;

namespace JalteVia.Model
{
    /// <summary>
    /// Locates the user file in a hidden folder of the program's own, created when missing.
    /// </summary>
    internal static class HiddenFolderLocator
    {
        public static string CreateHiddenDataPath()
        {
            DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalteVia"));
            folder.Attributes |= FileAttributes.Hidden;
            return Path.Combine(folder.FullName, "application.indx");
        }
    }
}
