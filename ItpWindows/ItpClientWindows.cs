/*
 * Supplies the Windows-side hooks of the licensing client: virtual machine detection, default
 * protection options, launch counter storage, popups, platform binding choice, a dialog for
 * unbinding platforms, and command-line commands. ProcessCommandLine tests activate, register,
 * renew and version in that order and runs only the first that matches. It returns true once a
 * command has run, whether or not that command succeeded.
 */
using System;
using ItpCore;
using ItpCore.Bo;
using ItpCore.Bo.Core;
using ItpCore.Bo.Core.Local.Response;
using ItpCore.Bo.PluginsXml;
using ItpCore.Constants;
using ItpCore.Services;
using ItpWindows.Forms;

namespace ItpWindows
{
    public class ItpClientWindows : ItpClient
    {
        public ItpClientWindows()
        {
        }

        public override Boolean IsVirtualMachine()
        {
            // The detector is disposed on leaving the block. RecognizeAsVm is called only after
            // RunMachineDetectionTests, so it judges the results of those tests.
            using (var helper = new VirtualMachineDetector())
            {
                helper.RunMachineDetectionTests();
                return helper.RecognizeAsVm();
            }
        }
        protected override ProjectOptionsManualProtection CreateDefault()
        {
            return ProjectOptionsService.CreateDefault(PlatformType.Windows, ProtectionScheme.AncestorManualCode);
        }

        protected override void SaveLaunchesCounter(Guid projectVersion, int launchesQuantity)
        {
            LaunchCounterStore.WriteActivationProperty(projectVersion, launchesQuantity);
        }

        protected override void ShowPopup(PopupType popupType)
        {
            // RunAsync followed by Wait makes ShowPopup block until the popup ends. Passing this
            // lets the popup act on this client.
            var popup = new PopupRunner(PlatformType, popupType, ProjectVersionId, this);
            popup.RunAsync();
            popup.Wait();
        }

        protected override PlatformBindings CreatePlatformBindings(PlatformType platformType)
        {
            // Only Windows, Mono and Unity3d are mapped. Any other platform type throws
            // NotSupportedException.
            switch (platformType)
            {
                case PlatformType.Windows:
                    return PlatformBindingFactory.GetWindowsBindings();
                case PlatformType.Mono:
                    return PlatformBindingFactory.GetMonoBindings();
                case PlatformType.Unity3d:
                    return PlatformBindingFactory.GetUnity3dBindings();
                default:
                    throw new NotSupportedException();
            }
        }

        protected override PlatformBindings[] GetPlatformsToUnbindPopup(PlatformBindings[] assignedPlatforms)
        {
            using (var formAssignedPlatforms = new FormAssignedPlatforms(assignedPlatforms, PopupsSettings.UseTopMostFlag))
            {
                // Any result other than OK, such as Cancel or closing the window, yields an empty
                // array, so no platform is unbound.
                if (formAssignedPlatforms.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return new PlatformBindings[0];
                }

                return formAssignedPlatforms.GetPlatformsToUnbind();
            }
        }

        private void ConsoleWriteResult(string result)
        {
            // Failure results are written behind the EXIT_CODE: prefix, for example "EXIT_CODE:
            // <result>".
            Console.WriteLine("EXIT_CODE: {0}", result);
        }

        protected override Boolean ProcessCommandLine()
        {
            var commandLine = new CommandLineArguments();
            // If the arguments don't parse, false is returned before the exit code is touched.
            if (!commandLine.ParseArgs())
            {
                return false;
            }

            // The exit code is set to -1 before any command is tried.
            ConsoleHost.SetExitCode(-1);

            if (commandLine.Activate())
            {
                var result = this.ActivateSoftware();
                if (result.ResponseCode == ClientActivationResponseCode.Success)
                {
                    Console.WriteLine("Activation done. You can run your application now");
                }
                else
                {
                    // Activation and renewal failures print the whole result through ToString,
                    // while registration failures print only result.Message.
                    ConsoleWriteResult(result.ToString());
                }

                return true;
            }

            string registrationData;
            if (commandLine.Register(out registrationData))
            {
                var result = this.RegisterSoftware(registrationData);
                if (result.ResponseCode == ClientRegistrationResponseCode.Success)
                {
                    Console.WriteLine("Registration done. Please restart your application");
                }
                else
                {
                    ConsoleWriteResult(result.Message);
                }

                return true;
            }

            string oldCode, newCode;
            // oldCode and newCode are passed through unchanged to RenewLicenseCode.
            if (commandLine.RenewLicense(out oldCode, out newCode))
            {
                var result = this.RenewLicenseCode(oldCode, newCode);
                if (result.ResponseCode == ClientRenewalResponseCode.Success)
                {
                    Console.WriteLine("Renewal done. Please restart your application");
                }
                else
                {
                    ConsoleWriteResult(result.ToString());
                }

                return true;
            }

            if (commandLine.ShowVersion())
            {
                Console.WriteLine(ItpVersionInfo);
                return true;
            }

            // Arguments that parse but match none of the four commands also give false.
            return false;
        }
    }
}
