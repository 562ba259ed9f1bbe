/// <summary>
/// Returns file extensions with the leading dot, ready to append to a file name.
/// </summary>
public static class FileExtensions
{
    public static string GetTemplateExtension()
    {
        return ".html";
    }

    public static string GetSettingsExtension()
    {
        return ".xml";
    }

    public static string GetProjectExtension()
    {
        return ".vvproj";
    }
}
