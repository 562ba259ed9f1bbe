using System;
using System.Windows.Forms;
using ItpApiPlatformWindows;

namespace ProtectedApp
{
    /// <summary>
    /// A minimal protected application: the licence check first, then its window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            new ItpApiClient().Init();
            Application.Run(new Form { Text = "Protected application" });
        }
    }
}
