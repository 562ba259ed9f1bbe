/*
 * Detects whether another copy of the application is already running, using a mutex named after
 * the product, and can hand control to that copy. In that case the other window is restored or
 * brought to the front, and a single project-file argument is passed to it through WM_COPYDATA.
 * The return value tells the caller whether this copy should stop, and it is false only for the
 * first instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

internal sealed class StartupGuard
{
    private const int WM_COPYDATA = 0x004A;

    /// <summary>
    /// The static field keeps the mutex handle, and with it the name, alive for the life of the
    /// process, so a later instance sees createdNew false.
    /// </summary>
    private static Mutex _mutex;

    public StartupGuard()
    {
    }

    public static Boolean EnsureSingleInstance(Boolean p)
    {
        Boolean createdNew;
        _mutex = new Mutex(false, Application.ProductName, out createdNew);
        if (createdNew == true)
            return false;

        // With p false the caller only learns that another instance exists.
        if (!p)
            return true;

        String processName = Process.GetCurrentProcess().MainModule.ModuleName;
        processName = processName.Substring(0, processName.IndexOf(ResourceStrings.Decode(-450041080)));
        Process current = Process.GetCurrentProcess();
        Process[] processes = Process.GetProcessesByName(processName);
        foreach (Process process in processes)
        {
            // Matching the full executable path as well as the process name skips same-named
            // programs run from elsewhere. There is no break, so every match is activated and sent
            // the file.
            if (process.Id != current.Id)
                if (process.MainModule.FileName == current.MainModule.FileName)
                {
                    if (User32.IsIconic(process.MainWindowHandle))
                        User32.ShowWindow(process.MainWindowHandle, 9);
                    else
                        User32.SetForegroundWindow(process.MainWindowHandle);

                    String[] args = Environment.GetCommandLineArgs();
                    // Exactly two means one argument after the program path. It is lower-cased
                    // before sending, so the receiver gets a lower-case path.
                    if (args.Length == 2)
                    {
                        String fileToLoad = args[1].ToLower();
                        // The extension may appear anywhere after the first character, not only at
                        // the end.
                        if (fileToLoad.IndexOf(FileExtensions.GetProjectExtension()) > 0)
                        {
                            IntPtr messagePtr = IntPtr.Zero, copyDataStructPtr = IntPtr.Zero;

                            try
                            {
                                messagePtr = Marshal.StringToHGlobalAnsi(fileToLoad);

                                CopyDataStruct copyDataStruct = new CopyDataStruct();
                                copyDataStruct.dwData = 0;
                                // cbData is the character count, which equals the ANSI byte count
                                // only for single-byte characters; no terminator is included.
                                copyDataStruct.cbData = fileToLoad.Length;
                                copyDataStruct.lpData = messagePtr;

                                copyDataStructPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CopyDataStruct)));
                                Marshal.StructureToPtr(copyDataStruct, copyDataStructPtr, false);

                                // SendMessage returns only after the target has handled the
                                // message, so freeing both buffers in finally afterwards is in
                                // order. FreeHGlobal of IntPtr.Zero does nothing if an allocation
                                // never happened.
                                User32.SendMessage(process.MainWindowHandle, WM_COPYDATA, 0, copyDataStructPtr);
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(messagePtr);
                                Marshal.FreeHGlobal(copyDataStructPtr);
                            }
                        }
                    }
                }
        }

        return true;
    }
}
