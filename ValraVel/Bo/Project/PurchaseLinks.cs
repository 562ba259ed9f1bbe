/*
 * Holds four purchase page addresses, for online and offline licenses and renewals, and all four
 * start empty. Every Update overload ends in the four-string overload. That overload takes its
 * values from another PurchaseLinks, from a ProjectShortDetails' Purchase*Page properties, or from
 * plain strings.
 */
using System;
using ValraVel.Bo.PluginsXml;

namespace ValraVel.Bo.Project
{
    [Serializable]
    public class PurchaseLinks
    {
        public PurchaseLinks()
        {
            Licenses = string.Empty;
            Renewals = string.Empty;

            OfflineLicenses = string.Empty;
            OfflineRenewals = string.Empty;

        }
        public string Licenses { get; set; }
        public string Renewals { get; set; }
        public string OfflineLicenses { get; set; }
        public string OfflineRenewals { get; set; }


        public void Update( PurchaseLinks source )
        {
            // A null source throws NullReferenceException before any property changes.
            Update( source.Licenses, source.Renewals, source.OfflineLicenses, source.OfflineRenewals );
        }

        public void Update( ProjectShortDetails source )
        {
            Update( source.PurchaseLicensesPage, source.PurchaseRenewalsPage,
                source.PurchaseOfflineLicensesPage, source.PurchaseOfflineRenewalsPage );
        }

        /// <summary>
        /// Values are stored as given, so a null argument replaces the empty-string default with
        /// null. The argument order is licenses, renewals, offline licenses, offline renewals, and
        /// callers must keep that order.
        /// </summary>
        public void Update( string purchaseLicenses, string purchaseRenewals, string purchaseOfflineLicenses, string purchaseOfflineRenewals )
        {
            Licenses = purchaseLicenses;
            Renewals = purchaseRenewals;

            OfflineLicenses = purchaseOfflineLicenses;
            OfflineRenewals = purchaseOfflineRenewals;
        }
    }
}
