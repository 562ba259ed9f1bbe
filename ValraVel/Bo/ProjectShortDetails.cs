/*
 * ProjectShortDetails is a flat summary of a project: its id, names, pages, support contact, popup
 * support type and status. PurchaseLinks.Update reads its four Purchase*Page properties.
 * ProjectVersionInfo2 pairs a version Guid with an RSA public key blob and an AES key.
 */
using System;
using System.Xml.Serialization;
using ValraVel.Constants;


namespace ValraVel.Bo
{
    public class ProjectShortDetails
    {
        public ProjectShortDetails()
        {

        }

        public Guid PublicId { get; set; }
        public String ProjectName { get; set; }
        public String ProductName { get; set; }
        public String DownloadPage { get; set; }

        /// <summary>
        /// PurchaseLinks.Update reads these four pages in the order licenses, renewals, offline
        /// licenses, offline renewals.
        /// </summary>
        public String PurchaseLicensesPage { get; set; }
        public String PurchaseRenewalsPage { get; set; }

        public String PurchaseOfflineLicensesPage { get; set; }
        public String PurchaseOfflineRenewalsPage { get; set; }

        public PopupSupportType PopupSupportType { get; set; }
        public String SupportPage { get; set; }
        public String SupportEmail { get; set; }
        public ProjectStatus Status { get; set; }
    }

    public class ProjectVersionInfo2
    {
        public ProjectVersionInfo2()
        {

        }

        public Guid Version { get; set; }
        public Byte[] RsaPublicKeyBlob { get; set; }
        /// <summary>
        /// A Bo.SymmetricKey, which ToSymmetricKey can turn into the PluginsXml form.
        /// </summary>
        public SymmetricKey AesEncryptionKey { get; set; }
    }
}
