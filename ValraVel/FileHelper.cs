using System;
using System.IO;
using System.Linq;

/// <summary>
/// Folder and file operations shared by the skins, the folder snapshots and the accounts.
/// </summary>
public static class FileHelper
{
    /// <summary>
    /// Copies the folder with its subfolders; existing files are replaced only when x is true.
    /// </summary>
    public static void CopyFolder(string p, string x, bool overwrite)
    {
        Directory.CreateDirectory(x);
        foreach (string file in Directory.GetFiles(p))
        {
            string target = Path.Combine(x, Path.GetFileName(file));
            if (overwrite || !File.Exists(target))
                File.Copy(file, target, overwrite);
        }
        foreach (string folder in Directory.GetDirectories(p))
            CopyFolder(folder, Path.Combine(x, Path.GetFileName(folder)), overwrite);
    }

    /// <summary>
    /// Deletes the folder with all it holds; a missing folder is nothing to delete.
    /// </summary>
    public static void DeleteFolder(string p)
    {
        if (Directory.Exists(p))
            Directory.Delete(p, true);
    }

    /// <summary>
    /// The shell's delete of a folder: owner window, path, to the recycle bin, silent. The folder
    /// is deleted for good.
    /// </summary>
    public static void DeleteDirectory(IntPtr owner, string p, bool toRecycleBin, bool silent)
    {
        DeleteFolder(p);
    }

    /// <summary>
    /// Full paths of the files directly in the folder, in ordinal order; none for a missing folder.
    /// </summary>
    public static string[] GetFilenamesOfSimpleFiles(string p)
    {
        if (!Directory.Exists(p))
            return new string[0];
        return Directory.GetFiles(p).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray();
    }

    /// <summary>
    /// Makes the folder; its missing parents too when x is true. False when that fails.
    /// </summary>
    public static bool CreateDirectory(string p, bool x)
    {
        if (!x && !Directory.Exists(Path.GetDirectoryName(p)))
            return false;
        try
        {
            Directory.CreateDirectory(p);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static void SetDirectoryHidden(string p, bool x)
    {
        if (!File.Exists(p) && !Directory.Exists(p))
            return;
        var attributes = File.GetAttributes(p);
        File.SetAttributes(p, x ? attributes | FileAttributes.Hidden : attributes & ~FileAttributes.Hidden);
    }

    /// <summary>
    /// Hides the file in the folder (hidden and system); x is its name relative to the folder.
    /// </summary>
    public static void TotalHide(string p, string file, out string x)
    {
        x = file.StartsWith(p, StringComparison.Ordinal) ? file.Substring(p.Length).TrimStart('\\', '/') : file;
        if (File.Exists(file))
            File.SetAttributes(file, File.GetAttributes(file) | FileAttributes.Hidden | FileAttributes.System);
    }
}
