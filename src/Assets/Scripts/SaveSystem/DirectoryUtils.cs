using System.IO;

public static class DirectoryUtils
{
    /// <summary>Creates the directory (and its parents) unless it already exists.</summary>
    public static void CreateIfNeeded(string path)
    {
        // CreateDirectory also accepts an existing directory, so this check only skips the call.
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }
}
