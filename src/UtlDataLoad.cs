using System.IO;
using System.Linq;

/// <summary>
/// File look-ups for the game library.
/// </summary>
public static class UtlDataLoad
{
    /// <summary>
    /// Returns the path of the first file named fileName in directory or any folder below it, or
    /// null if there is none. Throws DirectoryNotFoundException when directory does not exist.
    /// Backslashes in directory are taken as separators, so Windows-style paths work everywhere.
    /// </summary>
    public static string FindAFileInADirectoryRecursively(string directory, string fileName)
    {
        return Directory.GetFiles(directory.Replace('\\', Path.DirectorySeparatorChar), fileName, SearchOption.AllDirectories).FirstOrDefault();
    }
}
