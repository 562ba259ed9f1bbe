/*
 * Runs account sign-in and project sync against a local protection-service stub served over HTTP
 * and fed from a temporary XML data file. The constructor writes two projects, finds a free
 * loopback port and opens the stub on it; Dispose closes the stub and deletes the file. SignIn and
 * Sync wrap the account's asynchronous callbacks with a ManualResetEvent, so a test can block
 * until the result arrives. Rewriting the data file between syncs changes what the service
 * reports.
 */
extern alias stub;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ValraVel.Bo;
using ValraVel.Project;
using Xunit;

public class ServiceTests : IDisposable
{
    /// <summary>
    /// Fixed project ids; the second sync rewrites the data with only First, so the project with
    /// Second is the one reported missing.
    /// </summary>
    private const string First = "6f1c2a52-7d1e-4c3b-9a55-0c1f3e2b7a11";
    private const string Second = "0b7e4d9a-3c2f-4e61-8d0b-5a9c7e1f2d33";
    private readonly string _dataFile = Path.GetTempFileName();
    private readonly System.ServiceModel.ServiceHost _host;
    private readonly GlobalSettings _settings;

    public ServiceTests()
    {
        WriteData(Project(First, "Alpha", "Active", "a@example.com") + Project(Second, "Beta", "Active", "b@example.com"));
        // Binding to port 0 lets the system choose a free port; the listener is stopped at once so
        // that the stub can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string address = "http://127.0.0.1:" + port + "/PublicProtectionService";
        _host = stub::ProtectionServiceStub.ProtectionService.Open(address, _dataFile);
        _settings = new GlobalSettings(address, 1);
    }

    public void Dispose()
    {
        _host.Close();
        File.Delete(_dataFile);
    }

    /// <summary>
    /// Builds one project element whose product, links and help page all derive from name; for
    /// example, Alpha gives product Alpha Pro and a shop link ending in /Alpha.
    /// </summary>
    private static string Project(string id, string name, string status, string email)
    {
        return "<project id='" + id + "' name='" + name + "' product='" + name + " Pro' status='" + status +
               "' licenses='https://shop/" + name + "' renewals='https://renew/" + name + "' offlineLicenses='' offlineRenewals=''" +
               " supportType='Email' email='" + email + "' page='https://help/" + name + "' />";
    }

    /// <summary>
    /// Replaces the whole file, so each call fully defines the account's projects; the login and
    /// password written here are the ones the sign-in tests use.
    /// </summary>
    private void WriteData(string projects)
    {
        File.WriteAllText(_dataFile, "<data><account login='synctester' password='secret'><subscription name='Professional' maxProjects='10' maxModuleSizeMb='200' online='true' />" +
                                     projects + "</account></data>");
    }

    /// <summary>
    /// The result callback is registered before the check starts, so a fast reply cannot be missed;
    /// it copies its values into locals and signals, and after 30 seconds the wait fails the test.
    /// </summary>
    private static AccountsManager.AccountItem SignIn(GlobalSettings p, string password, out bool answer, out string error)
    {
        var account = new AccountsManager.AccountItem("synctester", password);
        account.Initialize(p);
        var done = new ManualResetEvent(false);
        bool a = false;
        string e = null;
        account.AddSubscriptionResult((x, y) => { a = x; e = y; done.Set(); });
        account.StartSubscriptionCheck(p);
        Assert.True(done.WaitOne(30000));
        answer = a;
        error = e;
        return account;
    }

    /// <summary>
    /// Both handlers are removed after the wait, so repeated Sync calls on one account don't stack
    /// callbacks; missing holds whatever array the missing-projects callback last passed.
    /// </summary>
    private static ItProject[] Sync(AccountsManager.AccountItem account, GlobalSettings p, out ItProject[] missing)
    {
        var done = new ManualResetEvent(false);
        ItProject[] gone = null;
        AccountsManager.AccountItem.ProjectsHandler onMissing = x => gone = x;
        AccountsManager.AccountItem.CompletedHandler onDone = (x, y) => done.Set();
        account.AddProjectsMissing(onMissing);
        account.AddCompleted(onDone);
        // ForceUpdate has to report that an update began, otherwise the completed event would
        // never be awaited.
        Assert.True(account.ForceUpdate(p));
        Assert.True(done.WaitOne(30000));
        account.RemoveProjectsMissing(onMissing);
        account.RemoveCompleted(onDone);
        missing = gone;
        return account.GetProjectManager().GetProjList().ToArray();
    }

    [Fact]
    public void SignInIsAcceptedWithTheSubscriptionAndRefusedWithTheFaultsMessage()
    {
        bool answer;
        string error;
        var account = SignIn(_settings, "secret", out answer, out error);
        Assert.True(answer);
        Assert.Equal("Professional", account.GetSubscription().Name);
        Assert.Equal(10, account.GetSubscription().MaxProjects);

        // A wrong password gives a false answer, the service's fault text, and no subscription on
        // the new account.
        account = SignIn(_settings, "wrong", out answer, out error);
        Assert.False(answer);
        Assert.Contains("Wrong login or password", error);
        Assert.Null(account.GetSubscription());
    }

    [Fact]
    public void AnUnreachableServiceIsAFailedSignIn()
    {
        bool answer;
        string error;
        // Nothing listens on loopback port 1, so the call fails at transport level; the callback
        // still fires with false and a non-empty error instead of hanging.
        SignIn(new GlobalSettings("http://127.0.0.1:1/PublicProtectionService", 1), "secret", out answer, out error);
        Assert.False(answer);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void SyncAddsUpdatesAndReportsMissingProjectsAndKeepsThem()
    {
        bool answer;
        string error;
        var account = SignIn(_settings, "secret", out answer, out error);
        ItProject[] missing;
        var projects = Sync(account, _settings, out missing);
        Assert.Empty(missing);
        Assert.Equal(new[] { "Alpha", "Beta" }, projects.Select(x => x.GetName()));
        Assert.Equal("https://shop/Alpha", projects[0].GetSettings().Purchases.Licenses);
        Assert.Equal("a@example.com", projects[0].GetSettings().Support.Email);

        // Alpha is renamed and suspended and Beta is dropped: Beta comes back as missing, and
        // Alpha's fields are updated in place at index 0.
        WriteData(Project(First, "Alpha 2", "Suspended", "new@example.com"));
        projects = Sync(account, _settings, out missing);
        Assert.Equal("Beta", missing.Single().GetName());
        Assert.Equal("Alpha 2", projects[0].GetName());
        Assert.Equal(ProjectStatus.Suspended, projects[0].GetStatus());
        Assert.Equal("new@example.com", projects[0].GetSettings().Support.Email);

        ProjectManager kept;
        // TryLoad reads the persisted manager for the account, which shows the sync was saved and
        // is tied to the same account instance.
        Assert.True(ProjectManager.TryLoad(account, out kept));
        Assert.Equal("Alpha 2", kept.GetProjList().First().GetName());
        Assert.Same(account, kept.GetOwner());
    }
}
