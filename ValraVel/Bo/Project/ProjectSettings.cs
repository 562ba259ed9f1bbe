using System;
using ValraVel.Constants;

namespace ValraVel.Bo.Project
{
    public class PublicProductVersion { }

    [Serializable]
    public class ProjectModule
    {
        public string FileName { get; set; }
    }

    /// <summary>
    /// A project's popup settings, edited in SettingsForm. Null values are not set yet.
    /// </summary>
    [Serializable]
    public class ProjectSettings
    {
        public ProjectSettings()
        {
            Purchases = new PurchaseLinks();
            Support = new ProjectSupport();
        }

        public PurchaseLinks Purchases { get; set; }
        public ProjectSupport Support { get; set; }

        public bool? UseTopMostFlag { get; set; }
        public bool? UseAutoClose { get; set; }
        public int? AutoCloseMins { get; set; }
        public ShowActivationPopupType? ShowActivationType { get; set; }
        public ShowRegistrationPopupType? ShowRegistrationType { get; set; }
        public int? ShowRegistrationTypeValue { get; set; }
        public PopupCloseBehavior HowToClose { get; set; }
    }

    /// <summary>
    /// How the end user reaches the vendor's support, as the service lists it.
    /// </summary>
    [Serializable]
    public class ProjectSupport
    {
        public PopupSupportType SupportType { get; set; }
        public string Email { get; set; }
        public string WebPage { get; set; }
    }
}
