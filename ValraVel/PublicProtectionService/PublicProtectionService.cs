/*
 * Declares the WCF contract of the protection service and the data contracts it exchanges, all in
 * one XML namespace. Client code calls the two operations with a login and password on each call.
 * It maps the returned Subscription and ProjectShortDetails into its own Bo types.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

// The service reference of the online protection service: its contract and the data objects it
// carries. The objects that only MapperProvider names are empty.
namespace ValraVel.PublicProtectionService
{
    /// <summary>
    /// This namespace, repeated on every data contract, is part of the message format; changing it
    /// on one side only breaks matching with the service.
    /// </summary>
    [ServiceContract(Namespace = "urn:valravel:protection")]
    public interface IPublicProtectionService
    {
        /// <summary>
        /// The account's subscription; a wrong login or password is refused with a fault.
        /// </summary>
        [OperationContract]
        Subscription SignIn(string login, string password);

        /// <summary>
        /// Credentials go with every call, as in SignIn, rather than being carried over from it.
        /// </summary>
        [OperationContract]
        ProjectShortDetails[] GetAllIProtectableProj(string login, string password);
    }

    /// <summary>
    /// Members are matched by name within the contract namespace, and a member missing from a reply
    /// is left at its default.
    /// </summary>
    [DataContract(Namespace = "urn:valravel:protection")]
    public class Subscription
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public int MaxProjects { get; set; }
        [DataMember] public long MaxModuleSizeMb { get; set; }
        [DataMember] public int[] ClientsSupported { get; set; }
        [DataMember] public bool AllowProtectionSchemeOnline { get; set; }
        [DataMember] public bool AllowProtectionSchemeSemiOnline { get; set; }
        [DataMember] public bool AllowProtectionSchemeOffline { get; set; }
    }

    /// <summary>
    /// Follows the same matching rules as Subscription for each of its members.
    /// </summary>
    [DataContract(Namespace = "urn:valravel:protection")]
    public class ProjectShortDetails
    {
        [DataMember] public Guid PublicId { get; set; }
        [DataMember] public string ProjectName { get; set; }
        [DataMember] public string ProductName { get; set; }
        [DataMember] public string DownloadPage { get; set; }
        [DataMember] public string PurchaseLicensesPage { get; set; }
        [DataMember] public string PurchaseRenewalsPage { get; set; }
        [DataMember] public string PurchaseOfflineLicensesPage { get; set; }
        [DataMember] public string PurchaseOfflineRenewalsPage { get; set; }
        [DataMember] public PopupSupportType PopupSupportType { get; set; }
        [DataMember] public string SupportPage { get; set; }
        [DataMember] public string SupportEmail { get; set; }
        [DataMember] public ProjectStatus Status { get; set; }
    }

    /// <summary>
    /// EnumMember makes each value travel by name, so reordering members keeps the message format
    /// but renaming one breaks it.
    /// </summary>
    [DataContract(Namespace = "urn:valravel:protection")]
    public enum ProjectStatus { [EnumMember] Active, [EnumMember] Suspended }

    /// <summary>
    /// Likewise serialized by name, so Email and WebPage must match the member names on the service
    /// side.
    /// </summary>
    [DataContract(Namespace = "urn:valravel:protection")]
    public enum PopupSupportType { [EnumMember] Email, [EnumMember] WebPage }

    public enum PlatformType { }

    public enum BuildPlatformType { }

    public enum LibraryType { }

    public enum DevelopmentLanguage { }

    public enum ProtectionScheme { }

    public enum FileContentType { }

    public enum ExternalFileType { }

    public class RemoteServices { }

    public class LicenseServer { }

    public class LicenseService { }

    public class AppVersionInfo { }

    public class PublicProductVersion { }

    public class SymmetricKey { }

    public class ProjectVersionInfo2 { }

    public class CreateProjectVersion { }

    public class TrialInfo { }

    public class FileSignature { }

    public class FileContent { }

    public class FileData2 { }

    public class CreateManualProtectionRequest { }

    public class CreateAutomaticProtectionRequest { }

    public class FileData2Result { }

    public class ExternalFile { }

    public class LoaderData { }
}
