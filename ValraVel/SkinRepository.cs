/*
 * Manages skin folders under a popups folder: listing them, filtering them by protection scheme
 * read from each skin's settings, and copying, renaming, deleting and opening them. Reading
 * settings writes defaults for a skin that has none, so filtering by scheme can create files. A
 * second group compares and syncs the last write times of files that FileHelper lists, between
 * cached copies and the local develop and skin folders. RestoreSkin replaces both local folders
 * from the cache. Skin names are always combined with popupsPath, which is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ValraVel.Bo.Settings;
using ValraVel.Constants;
using ItpCommon.Services;

/// <summary>
/// Manages popup skin folders under popupsPath and the develop folder, both below rootPath.
/// </summary>
public sealed class SkinRepository
{
    #region Paths

    /// <summary>
    /// ImportSkin deletes and replaces this whole folder.
    /// </summary>
    private readonly string rootPath;
    private readonly string popupsPath;
    private readonly string developPath;

    #endregion

    public SkinRepository(String prootPath, String pdevelopPath, String ppopupsPath)
    {
        #region Paths

        rootPath = prootPath;
        // Both paths are rooted at rootPath; a rooted argument replaces it, as Path.Combine
        // does.
        developPath = Path.Combine(prootPath, pdevelopPath);
        popupsPath = Path.Combine(prootPath, ppopupsPath);

        #endregion
    }

    #region Popup Manager

    public string[] GetSkinsWithProtection(ProtectionScheme type)
    {
        if (!Directory.Exists(popupsPath))
            return new string[0];

        // Only folder names are kept, and each is later recombined with popupsPath.
        string[] folders = Directory.GetDirectories(popupsPath).Select(Path.GetFileName).ToArray();

        List<string> result = new List<string>(); 

        var schemeName = type.ToString();
        foreach (string folder in folders)
            if(GetPopupSkinContent(folder).ProtectionSchemes.Any(scheme => scheme.SchemeName == schemeName))
                result.Add(folder);

        return result.ToArray();
    }

    public string[] GetSkinNames(ProtectionScheme type)
    {
        if (!Directory.Exists(popupsPath))
            return new string[0];

        return Directory.GetDirectories(popupsPath).Select(Path.GetFileName).ToArray();
    }

    /// <summary>
    /// Settings are read from the install folder name inside popupsPath\f. When Read returns null,
    /// defaults are built: named after the folder, dated now, with each ProtectionScheme value
    /// suitable and not unique. They are written back so later reads find them.
    /// </summary>
    private PopupsSkinSettings GetPopupSkinContent(string f)
    {
        PopupsSkinSettingsSerializer serializer = new PopupsSkinSettingsSerializer(Path.Combine(popupsPath, f, ResourceNames.GetInstallFolderName()));

        var content = serializer.Read();

        if (content == null)
        {
            content = new PopupsSkinSettings();
            content.Name = f;
            content.DateChanged = DateTime.Now;

            var schemes = Enum.GetValues(typeof (ProtectionScheme))
                .Cast<ProtectionScheme>()
                .Select(i => new SkinProtectionScheme()
                    {
                        SchemeName = i.ToString(),
                        IsSuitable = true,
                        IsUnique = false
                    }).ToArray();

            content.ProtectionSchemes = schemes;

            serializer.Write(content);
        }

        return content;
    }

    /// <summary>
    /// Copies nothing and returns false for an empty name, a target name failing the pattern, a
    /// missing source or an existing target. For example, copying "Blue" onto an existing "Red"
    /// returns false.
    /// </summary>
    public bool CopySkin(String from, String to)
    {
        if (String.IsNullOrEmpty(from))
            return false;
        if (String.IsNullOrEmpty(to))
            return false;
        if (!IsCorrectSchemaName(to))
            return false;

        string fromDir = Path.Combine(popupsPath, from);
        string toDir = Path.Combine(popupsPath, to);

        if (!Directory.Exists(fromDir))
            return false;
        if (Directory.Exists(toDir))
            return false;

        FileHelper.CopyFolder(fromDir, toDir, true);
        return true;
    }

    /// <summary>
    /// CopySkin and RenameSkin both require the target name to match a pattern obtained from
    /// ResourceStrings.Decode.
    /// </summary>
    private bool IsCorrectSchemaName(string to)
    {
        return Regex.IsMatch(to, ResourceStrings.Decode(-450054924));
    }

    public bool RenameSkin(String from, String to)
    {
        if (String.IsNullOrEmpty(from))
            return false;
        if (String.IsNullOrEmpty(to))
            return false;
        if (!IsCorrectSchemaName(to))
            return false;

        string fromDir = Path.Combine(popupsPath, from);
        string toDir = Path.Combine(popupsPath, to);

        Directory.Move(fromDir, toDir);
        return true;
    }

    /// <summary>
    /// The existing root folder is deleted before the import is copied in.
    /// </summary>
    public bool ImportSkin(string importPath)
    {
        if (!Directory.Exists(importPath))
            return false;

        // popupsPath and developPath were built from rootPath, so when their arguments were
        // relative, both are replaced by the import's contents.
        FileHelper.DeleteFolder(this.rootPath);
        FileHelper.CopyFolder(importPath, this.rootPath, true);

        return true;
    }

    /// <summary>
    /// The develop folder is compared first, then schema\codeIndex with popupsPath\codeIndex,
    /// returning true at the first difference. For example, codeIndex "3" compares schema\3 with
    /// popups\3.
    /// </summary>
    public bool HasChanges(string cachedDevelopPath, string schema, string codeIndex)
    {
        if(!CompareMainFilesTimestamp(cachedDevelopPath, this.developPath))
            return true;

        string cachedFolder = Path.Combine(schema, codeIndex);
        string localFolder = Path.Combine(this.popupsPath, codeIndex);

        if (!CompareMainFilesTimestamp(cachedFolder, localFolder))
            return true;

        return false;
    }

    /// <summary>
    /// Files are paired by position in the lists FileHelper returns, and only the count and the
    /// last write times are compared, not names or content. Returns true when they match, so two
    /// empty folders count as equal.
    /// </summary>
    private bool CompareMainFilesTimestamp(string sourcePath, string path)
    {
        string[] localFiles = FileHelper.GetFilenamesOfSimpleFiles(sourcePath);
        string[] oldLocalFiles = FileHelper.GetFilenamesOfSimpleFiles(path);

        if (localFiles.Length != oldLocalFiles.Length)
            return false;

        for (int i = 0; i < localFiles.Length; i++)
        {
            string localFilename = localFiles[i];
            string oldLocalFilename = oldLocalFiles[i];

            DateTime modifiedDateTime = File.GetLastWriteTime(localFilename);
            DateTime oldModifiedDateTime = File.GetLastWriteTime(oldLocalFilename);

            if (modifiedDateTime != oldModifiedDateTime)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Copies each source file's write time onto its positional partner in path. When the counts
    /// differ nothing is touched, so a later comparison still reports a change.
    /// </summary>
    private void SyncMainFilesTimestamp(string sourcePath, string path)
    {
        string[] localFiles = FileHelper.GetFilenamesOfSimpleFiles(sourcePath);
        string[] oldLocalFiles = FileHelper.GetFilenamesOfSimpleFiles(path);

        if (localFiles.Length != oldLocalFiles.Length)
            return;

        for (int i = 0; i < localFiles.Length; i++)
        {
            string localFilename = localFiles[i];
            string oldLocalFilename = oldLocalFiles[i];

            DateTime modifiedDateTime = File.GetLastWriteTime(localFilename);
            DateTime oldModifiedDateTime = File.GetLastWriteTime(oldLocalFilename);

            if (modifiedDateTime != oldModifiedDateTime)
                File.SetLastWriteTime(oldLocalFilename, modifiedDateTime);
        }
    }

    /// <summary>
    /// The arguments mirror HasChanges, so afterwards the same HasChanges call finds equal times
    /// unless a folder's file count differs.
    /// </summary>
    public void SyncFileTimes(string cachedDevelopPath, string schema, string codeIndex)
    {
        this.SyncMainFilesTimestamp(cachedDevelopPath, this.developPath);

        string cachedFolder = Path.Combine(schema, codeIndex);
        string localFolder = Path.Combine(this.popupsPath, codeIndex);

        this.SyncMainFilesTimestamp(cachedFolder, localFolder);
    }

    /// <summary>
    /// Replaces the skin folder from schema\codeIndex, then replaces the develop folder from
    /// cachedDevelopPath. Deletion precedes each copy so stale files do not remain. Does nothing when
    /// schema\codeIndex is missing.
    /// </summary>
    public void RestoreSkin(string cachedDevelopPath, string schema, string codeIndex)
    {
        if (!Directory.Exists(Path.Combine(schema, codeIndex)))
            return;

        string fromDir = Path.Combine(schema, codeIndex);
        string dest = Path.Combine(this.popupsPath, codeIndex);

        FileHelper.DeleteFolder(dest);
        FileHelper.CopyFolder(fromDir, dest, true);

        FileHelper.DeleteFolder(this.developPath);
        FileHelper.CopyFolder(cachedDevelopPath, this.developPath, true);
    }

    public void DeleteSkin(String skinName)
    {
        if (!Directory.Exists(popupsPath))
            return;
        if (String.IsNullOrEmpty(skinName))
            return;

        string tobedeleted = Path.Combine(popupsPath, skinName);

        // A missing skin is ignored silently, as a null or empty name is.
        if (!Directory.Exists(tobedeleted))
            return;

        FileHelper.DeleteFolder(tobedeleted);
    }

    #endregion

    #region Paths

    public void OpenSkinFolder(String skinName)
    {
        if (!Directory.Exists(popupsPath))
            return;
        if (String.IsNullOrEmpty(skinName))
            return;

        // Only popupsPath's existence is checked, and the skin folder path is passed to
        // LocalSystem.ProcessStart as is.
        LocalSystem.ProcessStart(Path.Combine(popupsPath, skinName));
    }

    #endregion
}
