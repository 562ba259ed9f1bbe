/*
 * Reads the WinINet proxy setting through a two-call InternetQueryOption pattern and splits the
 * proxy string at its first colon into an IeProxyHost, falling back to an empty host with port
 * 8080.
 */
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
            IntPtr buffer = IntPtr.Zero;
            // Fallback returned when the string has no colon after its first character, or when
            // parsing throws.
            IeProxyHost result = new IeProxyHost(string.Empty, 8080);
            try
            {
                int dwBufferLength = 0;
                // Size probe: with a null buffer the call only writes the needed byte count into
                // dwBufferLength.
                WindowsAPI.InternetQueryOption(IntPtr.Zero, 38, IntPtr.Zero, ref dwBufferLength);
                // Any error other than 122 means no buffer size was reported, so nothing is
                // allocated.
                if (Marshal.GetLastWin32Error() != 122)
                {
                    return new IeProxyHost();
                }
                buffer = Marshal.AllocCoTaskMem(dwBufferLength);
                if (buffer == IntPtr.Zero)
                {
                    return new IeProxyHost();
                }
                if (WindowsAPI.InternetQueryOption(IntPtr.Zero, 38, buffer, ref dwBufferLength))
                {
                    INTERNET_PROXY_INFO proxyInfo = (INTERNET_PROXY_INFO)Marshal.PtrToStructure(buffer, typeof(INTERNET_PROXY_INFO));
                    if (proxyInfo.proxy != IntPtr.Zero)
                    {
                        string proxy = Marshal.PtrToStringAnsi(proxyInfo.proxy);
                        if (string.IsNullOrEmpty(proxy))
                        {
                            return new IeProxyHost();
                        }
                        int colon = proxy.IndexOf(':');
                        if (colon > 0)
                        {
                            // For example "proxy.local:3128" gives host "proxy.local" and port
                            // 3128; a non-numeric port throws, is caught below and keeps the
                            // fallback.
                            result = new IeProxyHost(proxy.Substring(0, colon), Convert.ToInt32(proxy.Substring(colon + 1, proxy.Length - (colon + 1))));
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
                // This also runs on the early returns, so an allocated buffer is freed on every
                // path.
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
            }
            return result;
        }
    }
}
