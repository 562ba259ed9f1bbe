/*
 * Services behind licence checking. Crc16 computes a checksum, FoldersService finds the
 * application folder, and ProjectOptionsService builds default options. LaunchCounterStore keeps
 * per-version launch counts and licensed flags in the current user's registry.
 * PlatformBindingFactory derives a machine identifier from a hash of the platform, machine name
 * and adapter addresses. VirtualMachineDetector matches adapter address prefixes.
 * CommandLineArguments recognizes four command forms by argument count and flag. PopupRunner shows
 * a licence popup on its own STA thread, and callers must call RunAsync before Wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ItpCore.Bo.PluginsXml;
using ItpCore.Constants;
using Microsoft.Win32;

namespace ItpCore.Services
{
    /// <summary>
    /// CRC-16/ARC: polynomial 0x8005 (reflected 0xA001), initial value 0, no final xor.
    /// </summary>
    public static class Crc16
    {
        /// <summary>
        /// Worked example: for the single byte 0x01, the eight shift-and-xor rounds produce 0xC0C1.
        /// An empty array returns 0, and the result always fits in 16 bits; a null array throws.
        /// </summary>
        public static int Calculate(byte[] p)
        {
            int crc = 0;
            foreach (byte b in p)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }
    }

    public static class FoldersService
    {
        /// <summary>
        /// The protected application's folder, where its options and the support modules lie.
        /// </summary>
        public static string WorkingFolder
        {
            // BaseDirectory is the folder the application domain loaded from, normally ending with
            // a directory separator.
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }

    public static class ProjectOptionsService
    {
        public static ProjectOptionsManualProtection CreateDefault(PlatformType p, ProtectionScheme x)
        {
            // TrialLaunches stays 0 and ProjectVersionId stays Guid.Empty; LicenseServer is set to
            // an empty string rather than null.
            return new ProjectOptionsManualProtection { PlatformType = p, ProtectionScheme = x, LicenseServer = string.Empty };
        }
    }

    /// <summary>
    /// The launches of each project version, and the versions granted a licence, in the current
    /// user's registry (Mono keeps it in its own files).
    /// </summary>
    public static class LaunchCounterStore
    {
        /// <summary>
        /// Each value under these keys is named by the project version's Guid string and holds a
        /// DWORD.
        /// </summary>
        private const string KeyName = @"Software\ItpCore\Launches";
        private const string LicensedKeyName = @"Software\ItpCore\Licensed";

        public static void WriteActivationProperty(Guid p, int x)
        {
            // CreateSubKey opens the key for writing, creating it first if it is missing, so the
            // first write needs no setup.
            using (var key = Registry.CurrentUser.CreateSubKey(KeyName))
                key.SetValue(p.ToString(), x, RegistryValueKind.DWord);
        }

        public static int ReadActivationProperty(Guid p)
        {
            // A missing key or value reads as 0; a value stored as anything other than a DWORD
            // would fail the int cast.
            using (var key = Registry.CurrentUser.OpenSubKey(KeyName))
                return key == null ? 0 : (int)key.GetValue(p.ToString(), 0);
        }

        public static void SetLicensed(Guid p)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(LicensedKeyName))
                key.SetValue(p.ToString(), 1, RegistryValueKind.DWord);
        }

        public static bool IsLicensed(Guid p)
        {
            // A version counts as licensed only when its value is exactly 1; a missing key or
            // value gives false.
            using (var key = Registry.CurrentUser.OpenSubKey(LicensedKeyName))
                return key != null && (int)key.GetValue(p.ToString(), 0) == 1;
        }
    }

    public static class ConsoleHost
    {
        public static void SetExitCode(int p)
        {
            // Takes effect as the process exit code when the process ends normally.
            Environment.ExitCode = p;
        }
    }

    /// <summary>
    /// Each platform's binding is a stable identifier of this machine: a digest of the platform,
    /// the machine name and the network adapters' addresses.
    /// </summary>
    public static class PlatformBindingFactory
    {
        public static PlatformBindings GetWindowsBindings()
        {
            return Create(PlatformType.Windows);
        }

        public static PlatformBindings GetMonoBindings()
        {
            return Create(PlatformType.Mono);
        }

        public static PlatformBindings GetUnity3dBindings()
        {
            return Create(PlatformType.Unity3d);
        }

        private static PlatformBindings Create(PlatformType p)
        {
            // Sorting the addresses ordinally keeps the identifier stable whatever order the
            // adapters are listed in; an adapter with no address adds an empty entry.
            var addresses = NetworkInterface.GetAllNetworkInterfaces().Select(x => x.GetPhysicalAddress().ToString()).OrderBy(x => x, StringComparer.Ordinal);
            string text = p + "|" + Environment.MachineName + "|" + string.Join(",", addresses);
            using (var sha = SHA256.Create())
                return new PlatformBindings { Platform = p, Id = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Take(8).Select(b => b.ToString("X2"))) };
        }
    }

    /// <summary>
    /// Recognizes a virtual machine by the vendor prefixes of its network adapters' addresses.
    /// </summary>
    public class VirtualMachineDetector : IDisposable
    {
        /// <summary>
        /// Compared against PhysicalAddress.ToString, which gives upper-case hex digits without
        /// separators, so each entry is the first three address bytes in that form.
        /// </summary>
        private static readonly string[] HypervisorPrefixes =
        {
            "000569", "000C29", "001C14", "005056", // VMware
            "080027", // VirtualBox
            "00155D", // Hyper-V
            "001C42", // Parallels
            "00163E", // Xen
            "525400"  // QEMU/KVM
        };

        /// <summary>
        /// The internal constructor lets a caller supply the addresses instead of reading the real
        /// adapters.
        /// </summary>
        private readonly Func<IEnumerable<PhysicalAddress>> _addresses;
        /// <summary>
        /// Stays false until RunMachineDetectionTests runs, so RecognizeAsVm returns false if
        /// called before it.
        /// </summary>
        private bool _recognized;

        public VirtualMachineDetector() : this(() => NetworkInterface.GetAllNetworkInterfaces().Select(x => x.GetPhysicalAddress()))
        {
        }

        internal VirtualMachineDetector(Func<IEnumerable<PhysicalAddress>> addresses)
        {
            _addresses = addresses;
        }

        public void RunMachineDetectionTests()
        {
            // One matching adapter is enough to mark the machine as a virtual machine; the result
            // is stored, not returned.
            _recognized = _addresses().Select(x => x.ToString()).Any(x => HypervisorPrefixes.Any(x.StartsWith));
        }

        public bool RecognizeAsVm()
        {
            return _recognized;
        }

        /// <summary>
        /// Holds nothing to release; Dispose is empty.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The command line of the protected application: -activate, -register DATA, -renew OLD NEW,
    /// -version.
    /// </summary>
    public class CommandLineArguments
    {
        /// <summary>
        /// The arguments exclude the program path, because the public constructor skips the first
        /// entry.
        /// </summary>
        private readonly string[] _args;

        public CommandLineArguments() : this(Environment.GetCommandLineArgs().Skip(1).ToArray())
        {
        }

        internal CommandLineArguments(string[] args)
        {
            _args = args;
        }

        public bool ParseArgs()
        {
            string x, y;
            // True when any of the four forms matches; the out values are discarded. Each form has
            // its own count-and-flag pair, so at most one can match.
            return Activate() || ShowVersion() || Register(out x) || RenewLicense(out x, out y);
        }

        public bool Activate()
        {
            // The length test runs first, so an empty argument list never reaches Is and its index
            // into _args.
            return _args.Length == 1 && Is("-activate");
        }

        public bool Register(out string x)
        {
            bool ok = _args.Length == 2 && Is("-register");
            // x is null whenever the form does not match, so callers must check the return value
            // first.
            x = ok ? _args[1] : null;
            return ok;
        }

        public bool RenewLicense(out string x, out string y)
        {
            bool ok = _args.Length == 3 && Is("-renew");
            x = ok ? _args[1] : null;
            y = ok ? _args[2] : null;
            return ok;
        }

        public bool ShowVersion()
        {
            return _args.Length == 1 && Is("-version");
        }

        private bool Is(string p)
        {
            // Case-insensitive, so "-ACTIVATE" also matches.
            return string.Equals(_args[0], p, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Shows a popup of the licence check on its own STA thread; there the user activates or
    /// registers through the client.
    /// </summary>
    public class PopupRunner
    {
        private readonly PopupType _popupType;
        private readonly ItpClient _client;
        private Thread _thread;

        /// <summary>
        /// Only the popup type and the client are kept; platformType and projectVersionId are not
        /// used.
        /// </summary>
        public PopupRunner(PlatformType platformType, PopupType popupType, Guid projectVersionId, ItpClient client)
        {
            _popupType = popupType;
            _client = client;
        }

        public void RunAsync()
        {
            // Application.Run runs a message loop on the new thread until the form closes; the
            // apartment state must be set before Start.
            _thread = new Thread(() => Application.Run(CreateForm()));
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        public void Wait()
        {
            // Blocks until the popup closes; RunAsync must run first, or _thread is still null.
            _thread.Join();
        }

        internal Form CreateForm()
        {
            // The topmost flag comes from the client's popup settings.
            var form = new Form { Text = _popupType.ToString(), ClientSize = new System.Drawing.Size(420, 150), TopMost = _client.PopupsSettings.UseTopMostFlag, FormBorderStyle = FormBorderStyle.FixedDialog };
            var answer = new Label { Left = 12, Top = 12, Width = 396, Height = 40, Text = "The trial is over. Activate this computer or enter your registration data." };
            var data = new TextBox { Left = 12, Top = 60, Width = 396 };
            var activate = new Button { Left = 12, Top = 100, Width = 120, Text = "Activate" };
            var register = new Button { Left = 140, Top = 100, Width = 120, Text = "Register" };
            // Both handlers run on the popup thread and put the client's answer in the label: the
            // activation result's ToString, or the registration Message.
            activate.Click += (s, e) => answer.Text = _client.ActivateSoftware().ToString();
            register.Click += (s, e) => answer.Text = _client.RegisterSoftware(data.Text).Message;
            form.Controls.AddRange(new Control[] { answer, data, activate, register });
            return form;
        }
    }
}
