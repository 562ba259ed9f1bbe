using System;
using System.Runtime.InteropServices;

/// <summary>
/// user32 calls that bring a running instance's window forward and hand it a message.
/// </summary>
public static class User32
{
    [DllImport("user32.dll")]
    public static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
}

/// <summary>
/// The COPYDATASTRUCT of WM_COPYDATA.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CopyDataStruct
{
    public int dwData;
    public int cbData;
    public IntPtr lpData;
}
