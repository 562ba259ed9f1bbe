/*
 * Holds the Base64 bundle of support module names and check values that
 * ItpSecurityService.GetSupportModules decodes.
 */
namespace ItpApiShared
{
    internal static class LibrarySettings
    {
        public static string ItpSupportModulesBundleString
        {
            get
            {
                return
                    "RG90TmV0WmlwLmRsbCpENkJDO0l0cENvcmUuZGxsKkI0MEQ7SXRwTmF0aXZlU3VwcG9ydFgzMi5kbGwqQTVDMDtJdHBOYXRpdmVTdXBwb3J0WDY0LmRsbCpGOThBO0l0cFdpbmRvd3MuZGxsKjY3QzI7SXRwUG9wdXBzLmRhdCozQUNGOw==";
            }
        }
    }
}
