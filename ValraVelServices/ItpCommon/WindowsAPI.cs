using System;
using System.Runtime.InteropServices;

namespace ItpCommon.Win32API
{
    public static class WindowsAPI
    {
        /// <summary>
        /// wininet's InternetQueryOption; option 38 is INTERNET_OPTION_PROXY. Error 122 tells that
        /// the buffer is too small, with the size needed in the last argument.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool InternetQueryOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, ref int lpdwBufferLength);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct INTERNET_PROXY_INFO
    {
        public int accessType;
        public IntPtr proxy;
        public IntPtr proxyBypass;
    }
}
