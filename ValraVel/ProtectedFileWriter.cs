/*
 * Writes a file record's bytes into a folder, creating the target or truncating an existing one.
 * The two overloads differ only in where the bytes sit (Content.Data or Content). Both resolve the
 * name through GetTargetPath first, which throws rather than write outside the folder.
 */
using System;
using System.IO;

using ValraVel.Bo;

internal sealed class ProtectedFileWriter
{
    public ProtectedFileWriter()
    {
    }

    public static void WriteFile(string folder, FileData2 file)
    {
        // FileShare.Read lets other readers open the file while it is being written, and the using
        // block closes the stream even if Write throws.
        using (FileStream stream = File.Open(GetTargetPath(folder, file.Signature.Filename), FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            stream.Write(file.Content.Data, 0, file.Content.Data.Length);
        }
    }

    private static string GetTargetPath(string folder, string filename)
    {
        // A null or empty folder means the current directory.
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        string target = Path.GetFullPath(Path.Combine(basePath, filename));
        // The trailing separator stops a sibling such as C:\skins2 from passing for base C:\skins,
        // and a name like "..\a.txt" resolves above the base and throws.
        string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
        if (!target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            throw new ArgumentException("File name points outside the target folder.", "filename");
        return target;
    }

    public static void WriteFile(string folder, FileData file)
    {
        using (FileStream stream = File.Open(GetTargetPath(folder, file.Signature.Filename), FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            stream.Write(file.Content, 0, file.Content.Length);
        }
    }
}
