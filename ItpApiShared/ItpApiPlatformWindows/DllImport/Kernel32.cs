/*
 * Declares the Win32 DeleteFile import; failures set the last Win32 error, which callers can read
 * after a false return.
 */
using System.Runtime.InteropServices;

namespace ItpApiPlatformWindows.DllImport
{
    internal static class Kernel32
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DeleteFile(string lpFileName);
    }
}
