using System.IO;
using System.Xml.Serialization;
using ItpCommon.Services;
using ValraVel.Bo.Settings;

public sealed class PopupSettingsFile
{
    private readonly string _filePath;

    public PopupSettingsFile(string filePath)
    {
        _filePath = filePath;
    }

    /// <summary>
    /// One serializer is shared by all instances, since building an XmlSerializer is costly.
    /// </summary>
    private static readonly XmlSerializer XmlSerializer = new XmlSerializer(typeof(PopupWindowSettings));

    public PopupWindowSettings Load()
    {
        object temp;
        // Any load failure reported here becomes null, which callers treat as "nothing saved".
        if (!XmlSettingsSupport.Load(_filePath, XmlSerializer, out temp))
            return null;
        return (PopupWindowSettings)temp;
    }

    public bool Save(PopupWindowSettings p)
    {
        // The file's previous last-write time is restored after saving, so changing the size does
        // not alter the file's timestamp. A new file keeps the time it was written.
        var existed = File.Exists(_filePath);
        var last = File.GetLastWriteTime(_filePath);
        var result = XmlSettingsSupport.Save(_filePath, XmlSerializer, p);
        if (existed)
            File.SetLastWriteTime(_filePath, last);
        return result;
    }
}
