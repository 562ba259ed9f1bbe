using System;

namespace ItpCommon.Services.LocalSystem
{
    public static class DefaultBrowser
    {
        public static void OpenUrl(string p)
        {
            global::LocalSystem.ProcessStart(p);
        }
    }

    public static class SiteLinks
    {
        /// <summary>
        /// The page of the online service where the project is edited.
        /// </summary>
        public static string EditProject(Guid p)
        {
            return ValraVel.Properties.Settings.Default.SiteAddress.TrimEnd('/') + "/projects/edit/" + p;
        }
    }
}
