using System.IO;
using UnityEngine;

public static class IOUtils
{
    /// Writes the text to a temporary file first and then puts it in place, so a crash never leaves half a file.
    public static void WriteAllTextViaTmpFile(string path, string text)
    {
        string tmpPath = path + ".tmp";
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        File.WriteAllText(tmpPath, text);
        if (File.Exists(path))
        {
            File.Replace(tmpPath, path, null);
        }
        else
        {
            File.Move(tmpPath, path);
        }
    }

    /// Free bytes on the drive that holds the game's data.
    public static long GetFreeDiskSpace()
    {
        string root = Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath));
        return new DriveInfo(root).AvailableFreeSpace;
    }
}
