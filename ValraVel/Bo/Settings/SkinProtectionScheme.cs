using System;
using System.Xml.Serialization;

namespace ValraVel.Bo.Settings
{
    [Serializable]
    public class SkinProtectionScheme
    {
        public SkinProtectionScheme()
        {

        }

        public SkinProtectionScheme( string schemeName,  bool isSuitable )
        {
            SchemeName = schemeName;
            IsSuitable = isSuitable;
        }

        /// <summary>
        /// All properties are written as XML attributes of the element, not as child elements.
        /// </summary>
        [XmlAttribute]
        public string SchemeName { get; set; }

        [XmlAttribute]
        public bool IsSuitable { get; set; }

        [XmlAttribute]
        public bool IsUnique { get; set; }

    }
}
