using System;
using System.Diagnostics;

/// <summary>
/// Opens a file, folder or address with the desktop's program for it. Mono's shell execute does
/// not reach xdg-open on Linux, so xdg-open is started there directly.
/// </summary>
public static class LocalSystem
{
    public static void ProcessStart(string p)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            Process.Start(p);
        else
            Process.Start(new ProcessStartInfo("xdg-open") { Arguments = "\"" + p + "\"", UseShellExecute = false });
    }
}
