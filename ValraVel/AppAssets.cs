/*
 * Supplies the program's icon, a browse-button image and its fixed status texts.
 */
using System.Drawing;

/// <summary>
/// The program's art and status texts. The art is a blank placeholder.
/// </summary>
public static class AppAssets
{
    public static Icon GetAppIcon()
    {
        // The icon wraps the bitmap's HICON; the bitmap is disposed once that handle exists.
        using (var bitmap = new Bitmap(32, 32))
            return Icon.FromHandle(bitmap.GetHicon());
    }

    public static Image GetBrowseImage()
    {
        // Each call returns a new bitmap that the caller owns and must dispose.
        return new Bitmap(16, 16);
    }

    public static string GetConnToServStr()
    {
        return "Connecting to the service...";
    }

    public static string GetInconsistentWorkWithServ()
    {
        return "The service could not be reached";
    }

    public static string GetSynchronizingStr()
    {
        return "Synchronizing projects...";
    }

    public static string EverythingIsUpToDate()
    {
        return "Everything is up to date";
    }

    public static string GetSynchroProcStr()
    {
        // A composite format string: {0} is filled by string.Format with the item being
        // synchronized.
        return "Synchronizing {0}...";
    }
}
