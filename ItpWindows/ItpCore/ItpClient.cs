using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using ItpCore.Bo.Core.Local.Response;
using ItpCore.Bo.PluginsXml;
using ItpCore.Constants;
using ItpCore.Services;

namespace ItpCore
{
    /// <summary>
    /// A machine's binding to the licence for one platform.
    /// </summary>
    public class PlatformBindings
    {
        public PlatformType Platform { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return Platform + " " + Id;
        }
    }

    /// <summary>
    /// The client of the licence server that a protected application links: it reads the
    /// application's options, counts launches, asks for the licence when the trial launches are
    /// used up and sends activation, registration and renewal requests.
    /// </summary>
    public abstract class ItpClient
    {
        public const string OptionsFileName = "ItpOptions.xml";

        private readonly ProjectOptionsManualProtection _options;

        protected ItpClient()
        {
            object x;
            string file = Path.Combine(FoldersService.WorkingFolder, OptionsFileName);
            if (File.Exists(file))
                using (var stream = File.OpenRead(file))
                    x = new XmlSerializer(typeof(ProjectOptionsManualProtection)).Deserialize(stream);
            else
                x = CreateDefault();
            _options = (ProjectOptionsManualProtection)x;
        }

        public PlatformType PlatformType
        {
            get { return _options.PlatformType; }
        }

        public Guid ProjectVersionId
        {
            get { return _options.ProjectVersionId; }
        }

        public PopupsSettings PopupsSettings
        {
            get { return _options.PopupsSettings; }
        }

        public string ItpVersionInfo
        {
            get { return "ItpCore " + typeof(ItpClient).Assembly.GetName().Version; }
        }

        /// <summary>
        /// True once the licence server granted a licence to this project version, in this run or
        /// an earlier one.
        /// </summary>
        public bool IsLicensed
        {
            get { return LaunchCounterStore.IsLicensed(ProjectVersionId); }
        }

        public abstract bool IsVirtualMachine();
        protected abstract ProjectOptionsManualProtection CreateDefault();
        protected abstract void SaveLaunchesCounter(Guid projectVersion, int launchesQuantity);
        protected abstract void ShowPopup(PopupType popupType);
        protected abstract PlatformBindings CreatePlatformBindings(PlatformType platformType);
        protected abstract PlatformBindings[] GetPlatformsToUnbindPopup(PlatformBindings[] assignedPlatforms);
        protected abstract bool ProcessCommandLine();

        /// <summary>
        /// A command line action ends the process with its exit code; otherwise the licence check.
        /// </summary>
        public void Init()
        {
            if (ProcessCommandLine())
                Environment.Exit(Environment.ExitCode);
            CheckLicense();
        }

        /// <summary>
        /// The licence check on a background thread, so the caller goes on.
        /// </summary>
        public void InitAsync()
        {
            new Thread(Init) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Counts this launch; past the trial launches without a licence the popup asks for one,
        /// and without one the application ends.
        /// </summary>
        private void CheckLicense()
        {
            int launches = LaunchCounterStore.ReadActivationProperty(ProjectVersionId) + 1;
            SaveLaunchesCounter(ProjectVersionId, launches);
            if (launches <= _options.TrialLaunches || IsLicensed)
                return;
            ShowPopup(PopupType.TrialExpired);
            if (!IsLicensed)
                Environment.Exit(1);
        }

        public ActivationResponse ActivateSoftware()
        {
            var form = new NameValueCollection
            {
                { "projectVersion", ProjectVersionId.ToString() },
                { "binding", CreatePlatformBindings(PlatformType).ToString() },
                { "virtualMachine", IsVirtualMachine().ToString() }
            };
            var response = Send<ClientActivationResponseCode>("activate", form);
            if (response.Item1 == ClientActivationResponseCode.TooManyPlatforms)
            {
                var assigned = response.Item3.Select(line => line.Split(' '))
                    .Select(x => new PlatformBindings { Platform = (PlatformType)Enum.Parse(typeof(PlatformType), x[0]), Id = x[1] }).ToArray();
                var unbind = GetPlatformsToUnbindPopup(assigned);
                if (unbind.Length > 0)
                {
                    form["unbind"] = string.Join(",", unbind.Select(x => x.ToString()));
                    response = Send<ClientActivationResponseCode>("activate", form);
                }
            }
            if (response.Item1 == ClientActivationResponseCode.Success)
                LaunchCounterStore.SetLicensed(ProjectVersionId);
            ConsoleHost.SetExitCode((int)response.Item1);
            return new ActivationResponse { ResponseCode = response.Item1, Message = response.Item2 };
        }

        public RegistrationResponse RegisterSoftware(string data)
        {
            var response = Send<ClientRegistrationResponseCode>("register", new NameValueCollection
            {
                { "projectVersion", ProjectVersionId.ToString() }, { "data", data }
            });
            if (response.Item1 == ClientRegistrationResponseCode.Success)
                LaunchCounterStore.SetLicensed(ProjectVersionId);
            ConsoleHost.SetExitCode((int)response.Item1);
            return new RegistrationResponse { ResponseCode = response.Item1, Message = response.Item2 };
        }

        public RenewalResponse RenewLicenseCode(string oldCode, string newCode)
        {
            var response = Send<ClientRenewalResponseCode>("renew", new NameValueCollection
            {
                { "projectVersion", ProjectVersionId.ToString() }, { "old", oldCode }, { "new", newCode }
            });
            ConsoleHost.SetExitCode((int)response.Item1);
            return new RenewalResponse { ResponseCode = response.Item1, Message = response.Item2 };
        }

        /// <summary>
        /// Posts the form to the licence server. Its answer is text: the code's name on the first
        /// line, the message on the second, further lines (assigned platforms) after them. No
        /// answer is the code ConnectionFailed with the error's message.
        /// </summary>
        private Tuple<T, string, string[]> Send<T>(string action, NameValueCollection form) where T : struct
        {
            string[] lines;
            try
            {
                using (var client = new WebClient())
                    lines = Encoding.UTF8.GetString(client.UploadValues(new Uri(new Uri(_options.LicenseServer), action), form))
                        .Replace("\r", "").Split('\n');
            }
            catch (Exception ex) when (ex is WebException || ex is UriFormatException)
            {
                return Tuple.Create((T)Enum.Parse(typeof(T), "ConnectionFailed"), ex.Message, new string[0]);
            }
            T code;
            if (!Enum.TryParse(lines[0], out code))
                code = (T)Enum.Parse(typeof(T), "Refused");
            return Tuple.Create(code, lines.Length > 1 ? lines[1] : string.Empty, lines.Skip(2).Where(x => x.Length > 0).ToArray());
        }
    }
}
