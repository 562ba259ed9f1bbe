using System;
using System.IO;
using System.Xml.Serialization;

namespace ItpCommon.Services
{
    public static class XmlSettingsSupport
    {
        /// <summary>
        /// False, with x null, when the file is missing or cannot be read.
        /// </summary>
        public static bool Load(string p, XmlSerializer s, out object x)
        {
            x = null;
            if (!File.Exists(p))
                return false;
            try
            {
                using (var stream = File.OpenRead(p))
                    x = s.Deserialize(stream);
            }
            catch (Exception)
            {
                return false;
            }
            return x != null;
        }

        /// <summary>
        /// Makes the file's folder when it is missing.
        /// </summary>
        public static bool Save(string p, XmlSerializer s, object x)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(p)));
                using (var stream = File.Create(p))
                    s.Serialize(stream, x);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
