/*
 * Recursively copies a directory tree: the files at each level are copied first, then each
 * subfolder is copied by a recursive call into a folder of the same name under the destination,
 * which is created when it is missing.
 */
using UnityEngine;
using SFB;
using System.IO;

public static class FileOperation
{
    public static void CopyFolder(string sourceFolder, string destFolder)
    {
        if (!Directory.Exists(destFolder))
        {
            Directory.CreateDirectory(destFolder);
        }
        string[] files = Directory.GetFiles(sourceFolder);
        foreach (string file in files)
        {
            string name = Path.GetFileName(file);
            string dest = Path.Combine(destFolder, name);
            // File.Copy without an overwrite flag throws if a file with this name already exists
            // in the destination.
            File.Copy(file, dest);
        }
        string[] folders = Directory.GetDirectories(sourceFolder);
        foreach (string folder in folders)
        {
            string name = Path.GetFileName(folder);
            string dest = Path.Combine(destFolder, name);
            CopyFolder(folder, dest);
        }
    }
}
