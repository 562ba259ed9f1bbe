/*
 * Data types exchanged with the protection service: file signatures paired with content, login
 * credentials and a symmetric key. Several classes and enums declare no members.
 */
namespace ValraVel.Bo
{
    public enum ProjectStatus { Active, Suspended }

    public class AppVersionInfo { }

    public class CreateProjectVersion { }

    public class CreateManualProtectionRequest { }

    public class CreateAutomaticProtectionRequest { }

    public class FileData2Result { }

    public class ExternalFile { }

    public class LoaderData { }

    public class FileSignature
    {
        public string Filename { get; set; }
    }

    public class FileContent
    {
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The content is wrapped in a FileContent here, while FileData holds the raw bytes directly.
    /// </summary>
    public class FileData2
    {
        public FileSignature Signature { get; set; }
        public FileContent Content { get; set; }
    }

    public class FileData
    {
        public FileSignature Signature { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// The login and password of an account of the protection service.
    /// </summary>
    public class LoginInfo
    {
        /// <summary>
        /// Leaves Login and Password null until they are set.
        /// </summary>
        public LoginInfo()
        {
        }

        public LoginInfo(string login, string password)
        {
            Login = login;
            Password = password;
        }

        public string Login { get; set; }
        public string Password { get; set; }
    }
}

namespace ValraVel.Bo.PluginsXml
{
    /// <summary>
    /// Holds the key bytes together with the vector used alongside them.
    /// </summary>
    public class SymmetricKey
    {
        public byte[] Key { get; set; }
        public byte[] Vector { get; set; }
    }

    /// <summary>
    /// These enums declare no members, so only their default value 0 exists.
    /// </summary>
    public enum ShowActivationPopupType { }

    public enum ShowRegistrationPopupType { }

    public enum PopupCloseBehavior { }

    public enum PopupSupportType { }
}
