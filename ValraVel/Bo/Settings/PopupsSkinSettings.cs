/*
 * A named skin with the time it was last changed and its SkinProtectionScheme entries.
 * ProtectionSchemes starts null, not empty.
 */
using System;
using System.Xml.Serialization;


namespace ValraVel.Bo.Settings
{
    [Serializable]
    public class PopupsSkinSettings
    {
        public PopupsSkinSettings()
        {

        }

        public string Name { get; set; }
        public DateTime DateChanged { get; set; }
        public SkinProtectionScheme[] ProtectionSchemes { get; set; }
    }
}
