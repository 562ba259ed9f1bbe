/*
 * The limits of a subscription plan: its name, the maximum number of projects, the maximum module
 * size in megabytes, and the supported client ids as an int array that starts empty. It also has
 * flags that allow online, semi-online and offline protection schemes.
 */
namespace ValraVel.Bo
{
    public class Subscription
    {
        public Subscription()
        {

        }

        public string Name { get; set; }

        public int MaxProjects { get; set; }

        public long MaxModuleSizeMb { get; set; }

        public int[] ClientsSupported { get; set; } = new int[] { };

        public bool AllowProtectionSchemeOnline { get; set; }

        public bool AllowProtectionSchemeSemiOnline { get; set; }

        public bool AllowProtectionSchemeOffline { get; set; }
    }
}
