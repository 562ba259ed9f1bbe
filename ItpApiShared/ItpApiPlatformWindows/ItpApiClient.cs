/*
 * Prepares the support modules before the Windows client starts. It removes the zone marker stream
 * from each listed module file that is not reported as local, verifies the modules, then runs the
 * base initialization.
 */
using ItpCore.Services;

namespace ItpApiPlatformWindows
{
    public sealed class ItpApiClient : ItpWindows.ItpClientWindows
    {
        private readonly ItpApiShared.ItpSecurityService _securityService;

        public ItpApiClient()
        {
            _securityService = new ItpApiShared.ItpSecurityService(FoldersService.WorkingFolder);
        }
        /// <summary>
        /// Hides rather than overrides the base method. The steps run in order, so base.InitAsync
        /// is reached only if CheckSupportModules has not ended the process.
        /// </summary>
        public void InitAsync()
        {
            DeleteUntrustedZoneInformation();
            _securityService.CheckSupportModules();
            base.InitAsync();
        }

        public void Init()
        {
            DeleteUntrustedZoneInformation();
            _securityService.CheckSupportModules();
            base.Init();
        }

        private void DeleteUntrustedZoneInformation()
        {
            var supports = _securityService.GetSupportModules();
            foreach (var support in supports)
            {
                string filePath = System.IO.Path.Combine(FoldersService.WorkingFolder, support.Filename);
                if (!System.IO.File.Exists(filePath))
                {
                    continue;
                }

                // The ':Zone.Identifier' suffix names an NTFS alternate data stream of the file,
                // not a separate file.
                string zoneIdentifierPath = filePath + ":Zone.Identifier";
                if (System.Security.Policy.Zone.CreateFromUrl(filePath).SecurityZone == System.Security.SecurityZone.MyComputer)
                {
                    continue;
                }

                DllImport.Kernel32.DeleteFile(zoneIdentifierPath);
            }
        }
    }
}
