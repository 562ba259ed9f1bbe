/*
 * Exercises the account store: AccountsManager.LoadAccounts reads accounts.bin under the home
 * folder, and changes made through AddAccount, RemoveAccount and SetDefaultLogin are expected to
 * reach that file, though not necessarily at once, so the first test polls for it. Every test here
 * reads or overwrites that one file, and ClientTests changes a shared options file and the process
 * exit code. That is why test parallelization is switched off for the whole assembly. The tests
 * check that duplicates are refused, that accounts come back sorted, that the default login
 * follows its account, that no login or password is stored in readable form, that an AccountItem
 * survives BinarySerializer, and that a bad file loads as an empty manager.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ValraVel.Project;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AccountsTests
{
    private static readonly string AccountsFile = Path.Combine(ItpCommon.Constants.Folders.GetHomeFolder(ValraVel.Properties.Settings.Default.WorkingFolder), "Accounts", "accounts.bin");

    /// <summary>
    /// Polls the condition up to 200 times, 100 ms apart, so it waits about 20 seconds at most. It
    /// then asserts the condition once more, so a condition that turns true during the last sleep
    /// still passes, and one that never turns true fails instead of hanging.
    /// </summary>
    internal static void WaitFor(Func<bool> p)
    {
        for (int i = 0; i < 200 && !p(); i++)
            Thread.Sleep(100);
        Assert.True(p());
    }

    /// <summary>
    /// Load asserts success even for an unreadable file, and the third test relies on that, so a
    /// false here means that loading itself failed.
    /// </summary>
    private static AccountsManager Load()
    {
        AccountsManager x;
        Assert.True(AccountsManager.LoadAccounts(out x));
        return x;
    }

    [Fact]
    public void AccountsAreSavedEncryptedAndLoadedBackSorted()
    {
        // Deleting the file first makes the manager start empty, whatever an earlier run left
        // behind.
        File.Delete(AccountsFile);
        var manager = Load();
        Assert.Empty(manager.GetAccounts());
        var zed = new AccountsManager.AccountItem("zed", "zedpass");
        var amy = new AccountsManager.AccountItem("amy", "amypass");
        var tom = new AccountsManager.AccountItem("tom", "tompass");
        Assert.True(manager.AddAccount(zed));
        Assert.True(manager.AddAccount(amy));
        Assert.True(manager.AddAccount(tom));
        // Adding the same item twice is refused, and removing it twice fails the second time.
        Assert.False(manager.AddAccount(tom));
        Assert.True(manager.RemoveAccount(tom));
        Assert.False(manager.RemoveAccount(tom));
        // Index 1 is amy in the order of adding (zed, amy). After a reload the list comes back as
        // amy, zed, yet the last line still expects amy as the default, so the default must follow
        // the account and not the number.
        manager.SetDefaultLogin(1);

        AccountsManager.AccountItem found;
        Assert.True(manager.FindAccount("amy", out found));
        // FindAccount hands back the stored instance itself, not an equal copy.
        Assert.Same(amy, found);
        Assert.False(manager.FindAccount("tom", out found));

        // The test reloads until the file holds the two accounts left after tom was removed.
        WaitFor(() => File.Exists(AccountsFile) && Load().GetAccounts().Count == 2);
        // The raw file is read as text only so that DoesNotContain can search it; neither a
        // password nor even a login may appear there in readable form.
        var bytes = File.ReadAllText(AccountsFile);
        Assert.DoesNotContain("amypass", bytes);
        Assert.DoesNotContain("zed", bytes);

        var loaded = Load();
        Assert.Equal(new[] { "amy", "zed" }, loaded.GetAccounts().Select(a => a.GetLogin()));
        Assert.Equal("zedpass", loaded.GetAccounts()[1].GetPassword());
        Assert.Equal("amy", loaded.GetAccounts()[loaded.GetDefaultLogin()].GetLogin());
    }

    [Fact]
    public void AccountItemSurvivesTheEncryptedSerialization()
    {
        var item = new AccountsManager.AccountItem("carol", "p@ss");
        byte[] data;
        // The round trip must keep all four values, including the folder and creation time the
        // item got when it was made.
        Assert.True(BinarySerializer.SerializeToBytes(item, out data));
        object back;
        Assert.True(BinarySerializer.DeserializeFromBytes(data, out back));
        var copy = (AccountsManager.AccountItem)back;
        Assert.Equal("carol", copy.GetLogin());
        Assert.Equal("p@ss", copy.GetPassword());
        Assert.Equal(item.GetAccountFolder(), copy.GetAccountFolder());
        Assert.Equal(item.GetCreatedAt(), copy.GetCreatedAt());
    }

    [Fact]
    public void AnUnreadableAccountsFileGivesAFreshManager()
    {
        // The folder may not exist yet if this test runs first.
        Directory.CreateDirectory(Path.GetDirectoryName(AccountsFile));
        File.WriteAllText(AccountsFile, "not an accounts file");
        var manager = Load();
        Assert.Empty(manager.GetAccounts());
        // -1 is the default-login index when there are no accounts.
        Assert.Equal(-1, manager.GetDefaultLogin());

        // Only the program's own types are read back: another program's object is no accounts file.
        using (var file = File.Create(AccountsFile))
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new System.Collections.Hashtable { { "a", 1 } });
        // The Hashtable is a well-formed BinaryFormatter stream, yet it loads as an empty manager
        // rather than failing.
        Assert.Empty(Load().GetAccounts());
        // The file is removed so that the next test does not load this content.
        File.Delete(AccountsFile);
    }
}
