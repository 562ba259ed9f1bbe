/*
 * Finds popup template files and stores each popup window's client size under a root directory. A
 * PopupType value cast to int indexes three parallel eight-entry arrays: file base names, view
 * image names and default sizes. The enum's values therefore have to match the array order from 0
 * to 7. Sizes are kept in XML through PopupSettingsFile, in the Popups settings folder, under the
 * popup's base name.
 */
using System.Drawing;
using System.IO;
using ItpCommon.Constants;
using ValraVel.Constants;

public sealed class PopupLayout
{
    private readonly string _rootDirectory;

    public PopupLayout(string rootDirectory)
    {
        _rootDirectory = rootDirectory;
    }

    /// <summary>
    /// The array is rebuilt on every call. A PopupType whose int value is outside 0–7 throws
    /// IndexOutOfRangeException here and in the other lookups.
    /// </summary>
    private static Size[] DefaultSizes()
    {
        return new[]
               {
                   new Size(970, 580),
                   new Size(970, 580),
                   new Size(970, 580),
                   new Size(970, 660),
                   new Size(970, 570),
                   new Size(970, 620),
                   new Size(970, 570),
                   new Size(970, 630)
               };
    }

    private static string[] FileNames()
    {
        return new[]
               {
                   ResourceStrings.Decode(-450055731),
                   ResourceStrings.Decode(-450056148),
                   ResourceStrings.Decode(-450056179),
                   ResourceStrings.Decode(-450056081),
                   ResourceStrings.Decode(-450056113),
                   ResourceStrings.Decode(-450056022),
                   ResourceStrings.Decode(-450056056),
                   ResourceStrings.Decode(-450055955)
               };
    }

    private static string[] ViewFileNames()
    {
        return new[]
               {
                   ResourceStrings.Decode(-450055951),
                   ResourceStrings.Decode(-450055983),
                   ResourceStrings.Decode(-450055409),
                   ResourceStrings.Decode(-450055316),
                   ResourceStrings.Decode(-450055349),
                   ResourceStrings.Decode(-450055260),
                   ResourceStrings.Decode(-450055266),
                   ResourceStrings.Decode(-450055199)
               };
    }

    private static Size GetDefaultSize(PopupType p)
    {
        // For example, a PopupType whose value is 3 yields 970×660, and one whose value is 4
        // yields 970×570.
        return DefaultSizes()[(int)p];
    }

    public static string GetPopupFileName(PopupType p)
    {
        return FileNames()[(int)p] + FileExtensions.GetTemplateExtension();
    }

    public string GetPopupPath(PopupType p)
    {
        return Path.Combine(_rootDirectory, GetPopupFileName(p));
    }

    public static string GetImageName(PopupType p)
    {
        return ViewFileNames()[(int)p];
    }

    public void SaveClientSize(PopupType p, Size x)
    {
        // Loading first and changing only ClientSize leaves the file's other settings as they
        // were. A null result, meaning the file is missing or could not be read, is replaced by
        // new settings that hold just the size.
        var settingsFile = new PopupSettingsFile(Path.Combine(_rootDirectory, Folders.Popups.Settings, FileNames()[(int)p] + FileExtensions.GetSettingsExtension()));
        var set = settingsFile.Load();
        if (set == null)
            set = new ValraVel.Bo.Settings.PopupWindowSettings {ClientSize = new ValraVel.Bo.Project.WindowSize(x)};
        else
            set.ClientSize = new ValraVel.Bo.Project.WindowSize(x);
        settingsFile.Save(set);
    }

    public Size LoadClientSize(PopupType p)
    {
        var settingsFile = new PopupSettingsFile(Path.Combine(_rootDirectory, Folders.Popups.Settings, FileNames()[(int)p] + FileExtensions.GetSettingsExtension()));
        var set = settingsFile.Load();
        // If no settings load, the default size is returned. For example, a popup with value 6
        // that was never saved reports 970×570.
        return set?.ClientSize.ToSize() ?? GetDefaultSize(p);
    }
}
