using System.Xml.Serialization;
using ItpCommon.Services;

namespace ValraVel.Bo.Settings
{
    /// <summary>
    /// Reads and writes a skin's settings as XML at the given path.
    /// </summary>
    public class PopupsSkinSettingsSerializer
    {
        private static readonly XmlSerializer XmlSerializer = new XmlSerializer(typeof(PopupsSkinSettings));
        private readonly string _path;

        public PopupsSkinSettingsSerializer(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Null when nothing can be read.
        /// </summary>
        public PopupsSkinSettings Read()
        {
            object x;
            return XmlSettingsSupport.Load(_path, XmlSerializer, out x) ? (PopupsSkinSettings)x : null;
        }

        public void Write(PopupsSkinSettings p)
        {
            XmlSettingsSupport.Save(_path, XmlSerializer, p);
        }
    }
}
