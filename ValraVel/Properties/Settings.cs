/*
 * Gives typed, read-only access to four application-scoped settings. Each getter reads its value
 * by name and falls back to the DefaultSettingValue when the config file has none.
 */
using System.Configuration;

namespace ValraVel.Properties
{
    /// <summary>
    /// The program's settings, read from ValraVel.exe.config (app.config).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One synchronized instance serves the whole process through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("ValraVel")]
        public string WorkingFolder
        {
            get { return (string)this["WorkingFolder"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8731/PublicProtectionService")]
        public string ServiceAddress
        {
            get { return (string)this["ServiceAddress"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("2")]
        public int ServiceRetryCount
        {
            // Read as int and passed by Program as the retry count of GlobalSettings.
            get { return (int)this["ServiceRetryCount"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8731/site")]
        public string SiteAddress
        {
            get { return (string)this["SiteAddress"]; }
        }
    }
}
