/*
 * LicenseServer pairs a version number with a host. LicenseService pairs a version with a relative
 * URL. PopupWindowSettings holds a popup's client size as a WindowSize, which starts null.
 */
namespace ValraVel.Bo.Settings
{
    [System.Serializable]
    public class LicenseServer
    {
        public LicenseServer()
        {

        }

        public int Version { get; set; }
        public string Host { get; set; }
    }

    [System.Serializable]
    public class LicenseService
    {
        public LicenseService()
        {


        }
        public int Version { get; set; }

        public string RelativeUrl { get; set; }
    }

    [System.Serializable]
    public class PopupWindowSettings
    {
        public PopupWindowSettings()
        {

        }

        public Project.WindowSize ClientSize { get; set; }
    }
}
