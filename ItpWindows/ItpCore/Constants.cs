namespace ItpCore.Constants
{
    public enum PlatformType { Windows, Mono, Unity3d }

    public enum ProtectionScheme { AncestorManualCode }

    /// <summary>
    /// The popups the licence check shows.
    /// </summary>
    public enum PopupType { TrialExpired }

    public enum ProxyType { PacProxyHost, HttpProxy, HttpsProxy }

    /// <summary>
    /// A response's code is also the process's exit code of the command line action.
    /// </summary>
    public enum ClientActivationResponseCode { Success, Refused, ConnectionFailed, TooManyPlatforms }

    public enum ClientRegistrationResponseCode { Success, Refused, ConnectionFailed }

    public enum ClientRenewalResponseCode { Success, Refused, ConnectionFailed }
}
