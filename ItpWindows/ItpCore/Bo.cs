/*
 * Plain data objects shared by the licensing code: a support-module record, proxy host and
 * settings with a deep-copying Clone, the protected application's options with their popup flags,
 * and the responses from activation, registration and renewal. ActivationResponse and
 * RenewalResponse format themselves as the code name followed by the message.
 */
using System;
using ItpCore.Constants;

namespace ItpCore.Bo.Core
{
    /// <summary>
    /// A support module of the library: its file name and the Crc16 of its SHA-256 digest.
    /// </summary>
    public class SupportModuleData
    {
        /// <summary>
        /// Both values are fixed at construction, because the setters are private.
        /// </summary>
        public SupportModuleData(string filename, int crc)
        {
            Filename = filename;
            Crc = crc;
        }

        public string Filename { get; private set; }
        public int Crc { get; private set; }
    }

    public class ProxyHost
    {
        public string Address { get; set; }
        public int Port { get; set; }
    }

    public class ProxySettings
    {
        public ProxyType ProxyType { get; set; }
        public ProxyHost Host { get; set; }
        public bool UseAuthentication { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// MemberwiseClone copies the enum, the flag and the string references. Host is rebuilt as
        /// a new ProxyHost so that changing the copy's host leaves the original alone, and a null
        /// Host stays null.
        /// </summary>
        public ProxySettings Clone()
        {
            var x = (ProxySettings)MemberwiseClone();
            x.Host = Host == null ? null : new ProxyHost { Address = Host.Address, Port = Host.Port };
            return x;
        }
    }
}

namespace ItpCore.Bo.PluginsXml
{
    /// <summary>
    /// The protected application's options, kept as XML beside it.
    /// </summary>
    public class ProjectOptionsManualProtection
    {
        public Guid ProjectVersionId { get; set; }
        public PlatformType PlatformType { get; set; }
        public ProtectionScheme ProtectionScheme { get; set; }
        /// <summary>
        /// Starts as a new object, so UseTopMostFlag can be read without a null check unless a
        /// caller assigns null.
        /// </summary>
        public PopupsSettings PopupsSettings { get; set; } = new PopupsSettings();

        /// <summary>
        /// Launches allowed before the licence is asked for; 0 asks at no launch.
        /// </summary>
        public int TrialLaunches { get; set; }

        public string LicenseServer { get; set; }
    }

    public class PopupsSettings
    {
        public bool UseTopMostFlag { get; set; }
    }
}

namespace ItpCore.Bo.Core.Local.Response
{
    public class ActivationResponse
    {
        public ClientActivationResponseCode ResponseCode { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Joins the enum name and the message, for example a code named Success with the message
        /// "done" gives "Success: done".
        /// </summary>
        public override string ToString()
        {
            return ResponseCode + ": " + Message;
        }
    }

    /// <summary>
    /// There is no ToString override here, so callers show Message directly.
    /// </summary>
    public class RegistrationResponse
    {
        public ClientRegistrationResponseCode ResponseCode { get; set; }
        public string Message { get; set; }
    }

    public class RenewalResponse
    {
        public ClientRenewalResponseCode ResponseCode { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return ResponseCode + ": " + Message;
        }
    }
}
