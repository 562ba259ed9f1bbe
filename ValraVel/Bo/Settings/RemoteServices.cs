/*
 * Lists of license services and license servers. Both start as empty arrays, not null, so callers
 * can enumerate them right away.
 */
using System;


namespace ValraVel.Bo.Settings
{
    [Serializable]
    public class RemoteServices
    {
        public RemoteServices()
        {
            LicenseServices = new LicenseService[] { };
            LicenseServers = new LicenseServer[] { };
        }

        public LicenseService[] LicenseServices { get; set; }
        public LicenseServer[] LicenseServers { get; set; }
    }
}
