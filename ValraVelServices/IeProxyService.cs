using ItpCommon.Bo;
using ItpCommon.Win32API;
using System;
using System.Runtime.InteropServices;

namespace ValraVel.Services
{
    public class IeProxyService
    {
        public static IeProxyHost GetProxyHost()
        {
            IntPtr intPtr = IntPtr.Zero;
            // Kept when the proxy pointer is null, the text has no colon, or the port fails to
            // parse.
            IeProxyHost result = new IeProxyHost(string.Empty, 8080);
            try
            {
                int dwBufferLength = 0;
                // This call passes no buffer and is made only to learn the required size in
                // dwBufferLength; any last error other than 122 returns an empty host.
                WindowsAPI.InternetQueryOption(IntPtr.Zero, 38, IntPtr.Zero, ref dwBufferLength);
                if ((int)Marshal.GetLastWin32Error() != 122)
                {
                    return new IeProxyHost();
                }
                intPtr = Marshal.AllocCoTaskMem(dwBufferLength);
                if (intPtr == IntPtr.Zero)
                {
                    return new IeProxyHost();
                }
                if (WindowsAPI.InternetQueryOption(IntPtr.Zero, 38, intPtr, ref dwBufferLength))
                {
                    INTERNET_PROXY_INFO internet_PROXY_INFO = (INTERNET_PROXY_INFO)Marshal.PtrToStructure(intPtr, typeof(INTERNET_PROXY_INFO));
                    if (internet_PROXY_INFO.proxy != IntPtr.Zero)
                    {
                        string text = Marshal.PtrToStringAnsi(internet_PROXY_INFO.proxy);
                        if (string.IsNullOrEmpty(text))
                        {
                            return new IeProxyHost();
                        }
                        int num = text.IndexOf(':');
                        // "proxy:3128" gives host "proxy" and port 3128. A leading colon is
                        // skipped, since the host would be empty.
                        if (num > 0)
                        {
                            result = new IeProxyHost(text.Substring(0, num), Convert.ToInt32(text.Substring(num + 1, text.Length - (num + 1))));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // This runs on the early returns too, so the buffer is always freed.
                if (intPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(intPtr);
                }
            }
            return result;
        }
    }
}
