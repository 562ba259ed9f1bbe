/*
 * Drives the licensing client against local HTTP listeners. Each test writes the options file the
 * client reads when it is constructed, pointing the license server at a loopback port chosen free
 * in the constructor. It then checks what the client sends, what it returns and which exit code it
 * sets. TestClient swaps the popup for a recorder that activates at once and throws while the
 * client is still unlicensed, so the launch flow runs without a user. Other tests cover argument
 * parsing, the virtual machine detector, platform bindings, the unbind dialog, and a protected
 * example app run under mono. Dispose removes the options file and resets the exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ItpCore;
using ItpCore.Bo.PluginsXml;
using ItpCore.Constants;
using ItpCore.Services;
using ItpWindows;
using ItpWindows.Forms;
using Xunit;

public class ClientTests : IDisposable
{
    /// <summary>
    /// The client reads its project version, platform, trial launches and license server address
    /// from this file in the working folder.
    /// </summary>
    private static readonly string OptionsFile = Path.Combine(FoldersService.WorkingFolder, ItpClient.OptionsFileName);
    /// <summary>
    /// A fresh version per test instance matters because launch counts are stored by version, so
    /// counts from earlier runs cannot carry over.
    /// </summary>
    private readonly Guid _version = Guid.NewGuid();
    private readonly int _port;

    /// <summary>
    /// Replaces the two dialogs of ItpClientWindows so the launch flow runs unattended, while still
    /// giving the dialog test access to the real unbind dialog.
    /// </summary>
    private class TestClient : ItpClientWindows
    {
        /// <summary>
        /// This stays null until a popup would have been shown, and the launch test reads it to
        /// learn which popup that was.
        /// </summary>
        public PopupType? Shown;

        /// <summary>
        /// Instead of showing a dialog, this tries activation at once. If the client is still
        /// unlicensed it throws, and the exception leaves Init, which is what the refused-version
        /// loop expects.
        /// </summary>
        protected override void ShowPopup(PopupType p)
        {
            Shown = p;
            ActivateSoftware();
            if (!IsLicensed)
                throw new OperationCanceledException("Here the application would end.");
        }

        /// <summary>
        /// Answers the unbind question by choosing the first platform offered, which the launch
        /// test sees as unbind=Windows+AAA in the second request.
        /// </summary>
        protected override PlatformBindings[] GetPlatformsToUnbindPopup(PlatformBindings[] p)
        {
            return p.Take(1).ToArray();
        }

        /// <summary>
        /// Reaches the base dialog that the override hides.
        /// </summary>
        public PlatformBindings[] AskToUnbind(PlatformBindings[] p)
        {
            return base.GetPlatformsToUnbindPopup(p);
        }
    }

    /// <summary>
    /// Binding to port 0 lets the system pick a free port. The listener is stopped at once, so the
    /// port is only likely, not certain, to stay free until a test binds it.
    /// </summary>
    public ClientTests()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
    }

    public void Dispose()
    {
        File.Delete(OptionsFile);
        // The client sets Environment.ExitCode, and a nonzero value left here would become the
        // exit code of the test process.
        Environment.ExitCode = 0;
    }

    /// <summary>
    /// Overwrites any earlier file. The version defaults to this instance's id, and the license
    /// server is always the local port, so no test reaches a remote server.
    /// </summary>
    private void WriteOptions(int trialLaunches, Guid? version = null)
    {
        using (var stream = File.Create(OptionsFile))
            new System.Xml.Serialization.XmlSerializer(typeof(ProjectOptionsManualProtection)).Serialize(stream, new ProjectOptionsManualProtection
            {
                ProjectVersionId = version ?? _version, PlatformType = PlatformType.Mono, TrialLaunches = trialLaunches, LicenseServer = "http://127.0.0.1:" + _port + "/"
            });
    }

    [Fact]
    public void TheCommandLineParsesItsFourActionsOnly()
    {
        string x, y;
        // Each action is tried alone; -VERSION shows that at least this switch is matched without
        // regard to case.
        Assert.True(new CommandLineArguments(new[] { "-activate" }).Activate());
        Assert.True(new CommandLineArguments(new[] { "-VERSION" }).ShowVersion());
        var register = new CommandLineArguments(new[] { "-register", "ABC" });
        // ParseArgs accepts -register with one value, and that does not also count as -activate.
        Assert.True(register.ParseArgs() && !register.Activate());
        Assert.True(register.Register(out x));
        Assert.Equal("ABC", x);
        var renew = new CommandLineArguments(new[] { "-renew", "OLD", "NEW" });
        Assert.True(renew.ParseArgs());
        Assert.True(renew.RenewLicense(out x, out y));
        Assert.Equal(new[] { "OLD", "NEW" }, new[] { x, y });
        // Rejected cases: no arguments, a switch missing its value, an extra value, and an unknown
        // switch.
        foreach (var args in new[] { new string[0], new[] { "-register" }, new[] { "-activate", "x" }, new[] { "-renew", "OLD" }, new[] { "-bogus" } })
            Assert.False(new CommandLineArguments(args).ParseArgs());
    }

    [Fact]
    public void TheStandInRefusesTheThreeRequestsAndNoServerIsAConnectionFailure()
    {
        WriteOptions(0);
        var log = new StringWriter();
        var server = LicenseServerStub.LicenseServer.Start(_port, log);
        var client = new ItpClientWindows();
        Assert.Equal(_version, client.ProjectVersionId);
        var activation = client.ActivateSoftware();
        Assert.Equal(ClientActivationResponseCode.Refused, activation.ResponseCode);
        Assert.Equal("Refused: " + LicenseServerStub.LicenseServer.Refusal, activation.ToString());
        // The client mirrors the activation result in the process exit code.
        Assert.Equal((int)ClientActivationResponseCode.Refused, Environment.ExitCode);
        Assert.Equal(LicenseServerStub.LicenseServer.Refusal, client.RegisterSoftware("ABC").Message);
        Assert.Equal(ClientRenewalResponseCode.Refused, client.RenewLicenseCode("OLD", "NEW").ResponseCode);
        server.Close();
        // Registration is posted to /register, carrying the project version and the entered data
        // as form fields.
        Assert.Contains("/register projectVersion=" + _version + "&data=ABC", log.ToString());
        Assert.Equal(3, log.ToString().Split('\n').Count(l => l.StartsWith("Refused: POST")));

        // With the server closed, the same call returns ConnectionFailed instead of throwing, and
        // the exit code follows it.
        Assert.Equal(ClientActivationResponseCode.ConnectionFailed, client.ActivateSoftware().ResponseCode);
        Assert.Equal((int)ClientActivationResponseCode.ConnectionFailed, Environment.ExitCode);
    }

    [Fact]
    public void LaunchesAreCountedAndPastTheTrialTheLicenceIsAskedFor()
    {
        // Two trial launches mean launches 1 and 2 run as trial, and launch 3 is past the trial.
        WriteOptions(2);
        // The answers are used in order. Launch 3's activation is told that too many platforms are
        // bound and is offered Windows AAA and Mono BBB; the retry after unbinding succeeds. The
        // two refusals serve the new version below.
        var answers = new Queue<string>(new[] { "TooManyPlatforms\nunbind one\nWindows AAA\nMono BBB\n", "Success\nactivated\n", "Refused\nno\n", "Refused\nno\n" });
        var bodies = new List<string>();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
        listener.Start();
        listener.BeginGetContext(Answer, null);
        // Records the request body, sends the next queued answer, and waits again only while
        // answers remain, so each request gets exactly one answer and an extra request would get
        // none.
        void Answer(IAsyncResult r)
        {
            var context = listener.EndGetContext(r);
            using (var reader = new StreamReader(context.Request.InputStream))
                bodies.Add(reader.ReadToEnd());
            byte[] answer = Encoding.UTF8.GetBytes(answers.Dequeue());
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
            if (answers.Count > 0)
                listener.BeginGetContext(Answer, null);
        }

        // Every launch is counted, trial or not, so the count equals the launch number. Only
        // launch 3 shows the popup, where activation goes through unbind-and-retry and succeeds,
        // so launch 4 starts licensed with no popup.
        for (int launch = 1; launch <= 4; launch++)
        {
            var client = new TestClient();
            client.Init();
            Assert.Equal(launch, LaunchCounterStore.ReadActivationProperty(_version));
            Assert.Equal(launch == 3 ? PopupType.TrialExpired : (PopupType?)null, client.Shown);
            Assert.Equal(launch >= 3, client.IsLicensed);
        }

        // A version that was only refused is asked again at every launch.
        WriteOptions(0, Guid.NewGuid());
        // With zero trial launches the very first launch is already past the trial, and each
        // refusal throws out of Init through ShowPopup.
        for (int launch = 1; launch <= 2; launch++)
        {
            var client = new TestClient();
            Assert.Throws<OperationCanceledException>(() => client.Init());
            Assert.Equal(PopupType.TrialExpired, client.Shown);
            Assert.False(client.IsLicensed);
        }
        listener.Close();
        // The first activation names the current Mono binding and carries a virtualMachine field;
        // the second names the platform chosen for unbinding.
        Assert.Contains("binding=Mono+", bodies[0]);
        Assert.Contains("virtualMachine=", bodies[0]);
        Assert.Contains("unbind=Windows+AAA", bodies[1]);
    }

    [Fact]
    public void TheDetectorKnowsHypervisorAdapterPrefixes()
    {
        // The detector is given one fixed adapter address instead of the machine's own. The first
        // prefix must be recognised as a hypervisor's, and the second must not.
        foreach (var known in new[] { true, false })
            using (var detector = new VirtualMachineDetector(() => new[] { PhysicalAddress.Parse(known ? "08-00-27-12-34-56" : "A4-BB-6D-12-34-56") }))
            {
                detector.RunMachineDetectionTests();
                Assert.Equal(known, detector.RecognizeAsVm());
            }
    }

    [Fact]
    public void BindingsAreStableAndDifferPerPlatform()
    {
        // Two calls give the same id, so the binding is stable between calls.
        Assert.Equal(PlatformBindingFactory.GetWindowsBindings().Id, PlatformBindingFactory.GetWindowsBindings().Id);
        var ids = new[] { PlatformBindingFactory.GetWindowsBindings(), PlatformBindingFactory.GetMonoBindings(), PlatformBindingFactory.GetUnity3dBindings() };
        Assert.Equal("Windows Mono Unity3d", string.Join(" ", ids.Select(x => x.Platform)));
        Assert.Equal(3, ids.Select(x => x.Id).Distinct().Count());
    }

    [Fact]
    public void TheUnbindDialogGivesTheCheckedPlatformsOnOkOnly()
    {
        var bindings = new[] { "A", "B", "C" }.Select(x => new PlatformBindings { Platform = PlatformType.Windows, Id = x }).ToArray();
        var client = new TestClient();
        foreach (var ok in new[] { true, false })
        {
            // A WinForms timer ticks on the UI thread through the modal dialog's message loop,
            // which runs inside AskToUnbind; that is how the test reaches the open form.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<FormAssignedPlatforms>().FirstOrDefault();
                if (form == null)
                    return;
                // The timer is stopped before clicking, because one left running would also act on
                // the next round's dialog with its own ok value.
                timer.Stop();
                var list = form.Controls.OfType<CheckedListBox>().Single();
                // Items 0 and 2 are checked, so OK must give A and C, and Cancel must give nothing
                // at all.
                list.SetItemChecked(0, true);
                list.SetItemChecked(2, true);
                ((Button)(ok ? form.AcceptButton : form.CancelButton)).PerformClick();
            };
            timer.Start();
            // AskToUnbind blocks in the dialog until the timer clicks a button.
            Assert.Equal(ok ? new[] { "A", "C" } : new string[0], client.AskToUnbind(bindings).Select(x => x.Id));
        }
    }

    [Fact]
    public void TheSupportModuleCheckEndsTheProcessWhenModulesAreMissingOrDoNotMatch()
    {
        // The example's folder lacks most modules. The copy has all six, none matching: its ItpWindows.dll is built here.
        string example = Path.GetFullPath(Path.Combine(FoldersService.WorkingFolder, "..", "..", "..", "..", "examples", "ProtectedApp", "bin", "Debug", "net48"));
        // In both cases the protected app must exit with code 0 within 30 seconds, whether modules
        // are absent or present but not matching.
        foreach (var present in new[] { false, true })
        {
            string folder = example;
            if (present)
            {
                folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                FileHelper.CopyFolder(example, folder, true);
                // Every support module the security service lists but the copy lacks is written as
                // three bytes, so all are present and none can match.
                foreach (var module in new ItpApiShared.ItpSecurityService(folder).GetSupportModules().Where(m => !File.Exists(Path.Combine(folder, m.Filename))))
                    File.WriteAllBytes(Path.Combine(folder, module.Filename), new byte[] { 1, 2, 3 });
            }
            // Starting in the app's folder makes relative paths resolve there.
            var process = Process.Start(new ProcessStartInfo("mono", "ProtectedApp.exe") { WorkingDirectory = folder, UseShellExecute = false });
            // WaitForExit returns false after 30 seconds, which fails the test instead of waiting
            // forever.
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(0, process.ExitCode);
        }
    }
}
