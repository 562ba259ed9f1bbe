namespace ValraVel.Constants
{
    public enum PopupSupportType { Email, WebPage }

    public enum PopupCloseBehavior { CloseWindow, CloseSoftware }

    /// <summary>
    /// The values follow the order of SettingsForm's registration combo, whose index is cast to it.
    /// </summary>
    public enum ShowRegistrationPopupType { NoPopup, WantsSubscription, AfterNthTrialDayExpired, AfterNthTrialRun }

    /// <summary>
    /// The values follow the order of SettingsForm's activation combo, whose index is cast to it.
    /// </summary>
    public enum ShowActivationPopupType { OnStartup, OnDemand }

    public enum ProxyType { NoProxy, IeProxy, Custom }

    public enum TrialDimension { Days }

    /// <summary>
    /// One scheme for each that a Subscription may allow.
    /// </summary>
    public enum ProtectionScheme { Online, SemiOnline, Offline }

    /// <summary>
    /// The values index PopupLayout's arrays of eight, in their order.
    /// </summary>
    public enum PopupType { Activation, Registration, Renewal, TrialExpired, LaunchesExpired, SubscriptionExpired, Support, Unbind }

    public enum PlatformType { Windows, Mono, Unity3d }

    public enum BuildPlatformType { }

    public enum LibraryType { }

    public enum DevelopmentLanguage { }

    public enum FileContentType { }

    public enum ExternalFileType { }

    public static class TrialDimensionHelper
    {
        public static int ToMinutes(int p, TrialDimension x)
        {
            switch (x)
            {
                case TrialDimension.Days:
                    return p * 24 * 60;
                default:
                    return p;
            }
        }
    }

    public static class ResourceNames
    {
        /// <summary>
        /// The file, inside each skin folder, that holds the skin's settings.
        /// </summary>
        public static string GetInstallFolderName()
        {
            return "install.xml";
        }
    }
}
