/*
 * Signs one account in from the command line and opens the settings of its first project. Stored
 * accounts are loaded and the account is chosen from the arguments or the stored default.
 * Callbacks registered on it print progress and set two events that Main waits on. The accounts
 * are saved at the end, and Main waits until the account is no longer dirty.
 */
using System;
using System.Linq;
using System.Threading;
using ValraVel.Project;

namespace ValraVel
{
    internal static class Program
    {
        /// <summary>
        /// ValraVel.exe [LOGIN PASSWORD]: signs the account in, synchronises its projects and opens
        /// the popup settings of its first project.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Main does nothing more when EnsureSingleInstance(true) returns true.
            if (StartupGuard.EnsureSingleInstance(true))
                return;

            AccountsManager accounts;
            AccountsManager.LoadAccounts(out accounts);

            AccountsManager.AccountItem account;
            if (args.Length >= 2)
            {
                // A known login gets the new password and an unknown one is added. Either way it
                // becomes the default for later runs without arguments.
                if (accounts.FindAccount(args[0], out account))
                    account.SetPassword(args[1]);
                else
                    accounts.AddAccount(account = new AccountsManager.AccountItem(args[0], args[1]));
                accounts.SetDefaultLogin(accounts.GetAccounts().IndexOf(account));
            }
            else if (accounts.GetDefaultLogin() >= 0 && accounts.GetDefaultLogin() < accounts.GetAccounts().Count)
            {
                // A negative or out-of-range default index falls through to the usage message
                // instead.
                account = accounts.GetAccounts()[accounts.GetDefaultLogin()];
            }
            else
            {
                Console.WriteLine("No account yet. Start: ValraVel.exe LOGIN PASSWORD");
                return;
            }

            var settings = new GlobalSettings(Properties.Settings.Default.ServiceAddress, Properties.Settings.Default.ServiceRetryCount);
            account.Initialize(settings);

            var signedIn = new ManualResetEvent(false);
            var synced = new ManualResetEvent(false);
            // Written by the sign-in callback before signedIn.Set, and read only after WaitOne
            // returns.
            bool success = false;
            account.AddSubscriptionResult((answer, error) =>
            {
                success = answer;
                Console.WriteLine(answer ? "Signed in as " + account.GetLogin() + ", subscription: " + account.GetSubscription().Name
                                         : "Sign-in of " + account.GetLogin() + " failed: " + error);
                signedIn.Set();
            });
            account.AddStatus((msg, fg) => Console.WriteLine(msg));
            account.AddSyncProgress((msg, state, fg) => Console.WriteLine(state));
            account.AddCompleted((msg, state) =>
            {
                Console.WriteLine("Synchronization completed");
                synced.Set();
            });
            account.AddProjectsMissing(p => Array.ForEach(p, x => Console.WriteLine("No longer listed by the service: " + x.GetName())));
            account.AddProjectsTransferred(p => Array.ForEach(p, x => Console.WriteLine("New project: " + x.GetName())));

            // All callbacks are registered before this call so that no result is missed.
            account.StartSubscriptionCheck(settings);
            signedIn.WaitOne();
            // synced is awaited only after a successful sign-in and a true TryUpdate; otherwise
            // Main goes straight to the project list.
            if (success && account.TryUpdate(settings))
                synced.WaitOne();

            var project = account.GetProjectManager().GetProjList().FirstOrDefault();
            if (project == null)
                Console.WriteLine("The account has no project.");
            else
                using (var form = new SettingsForm(project))
                    form.ShowDialog();

            // The background loop of AccountsManager saves accounts.bin; wait for it.
            account.MarkDirty();
            accounts.SaveChanges();
            // Polls every 100 ms; Main returns only once the account is no longer dirty.
            while (account.IsDirty())
                Thread.Sleep(100);
        }
    }
}
