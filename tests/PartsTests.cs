/*
 * Unit checks of assorted project parts, each test working in its own temporary folder, since
 * xUnit builds a new instance and so a new GUID-named root for every test. Folder snapshots are
 * stored to one file, loaded back and recreated with their contents and write times. The
 * protected-file writer must refuse names that leave its folder, and the mapper must turn service
 * contract objects into Bo objects. Proxy settings and small helpers for serialization, hashing,
 * list views, rectangles, module paths, trial periods and keys are checked by value. The last test
 * calls the single-instance guard twice in one process.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ValraVel.Bo;
using ValraVel.Bo.Project;
using ValraVel.Bo.Settings;
using ValraVel.Constants;
using ValraVel.FileSystem;
using ValraVel.Project;
using Xunit;

public class PartsTests
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    [Fact]
    public void AFolderSnapshotIsStoredLoadedAndMovedWithContentsAndTimes()
    {
        string source = Path.Combine(_root, "app");
        Directory.CreateDirectory(Path.Combine(source, "bin", "x64"));
        File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
        File.WriteAllBytes(Path.Combine(source, "bin", "x64", "b.dll"), new byte[] { 1, 2, 3 });
        // Giving every file the same write time lets the moved copy be checked for keeping it.
        var time = new DateTime(2024, 5, 6, 7, 8, 9);
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            File.SetLastWriteTime(file, time);

        // Load reads the whole tree into the snapshot, and TryStoreAt writes that snapshot into a
        // single file.
        var snapshot = new SysFolderItem(source);
        Assert.True(snapshot.Load());
        string stored = Path.Combine(_root, "app.bin");
        Assert.True(snapshot.TryStoreAt(stored));
        SysFolderItem loaded;
        // A missing file gives false, not an exception.
        Assert.False(SysFolderItem.TryLoad(Path.Combine(_root, "none.bin"), out loaded));
        Assert.True(SysFolderItem.TryLoad(stored, out loaded));

        string target = Path.Combine(_root, "out");
        // The stale file shows that MoveTo rebuilds the tree under a folder named like the source
        // ("app") and replaces that folder rather than merging into it.
        Directory.CreateDirectory(Path.Combine(target, "app"));
        File.WriteAllText(Path.Combine(target, "app", "stale.txt"), "stale");
        Assert.True(loaded.MoveTo(target));
        Assert.False(File.Exists(Path.Combine(target, "app", "stale.txt")));
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "app", "a.txt")));
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "app", "bin", "x64", "b.dll")));
        // Write times are restored rather than set to the moment of writing.
        Assert.Equal(time, File.GetLastWriteTime(Path.Combine(target, "app", "bin", "x64", "b.dll")));
    }

    [Fact]
    public void ProtectedFilesAreWrittenInsideTheFolderOnly()
    {
        Directory.CreateDirectory(_root);
        // Both shapes are accepted: FileData2 holds its bytes inside a FileContent, and FileData
        // holds a plain byte array.
        ProtectedFileWriter.WriteFile(_root, new FileData2 { Signature = new FileSignature { Filename = "a.dll" }, Content = new FileContent { Data = new byte[] { 7 } } });
        ProtectedFileWriter.WriteFile(_root, new FileData { Signature = new FileSignature { Filename = "b.dll" }, Content = new byte[] { 8, 9 } });
        Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Path.Combine(_root, "a.dll")));
        Assert.Equal(new byte[] { 8, 9 }, File.ReadAllBytes(Path.Combine(_root, "b.dll")));
        // A relative name that climbs out and an absolute path are both refused with
        // ArgumentException, so nothing is written outside the folder.
        Assert.Throws<ArgumentException>(() => ProtectedFileWriter.WriteFile(_root, new FileData { Signature = new FileSignature { Filename = "../x" }, Content = new byte[1] }));
        Assert.Throws<ArgumentException>(() => ProtectedFileWriter.WriteFile(_root, new FileData { Signature = new FileSignature { Filename = Path.GetFullPath("/tmp/x") }, Content = new byte[1] }));
    }

    [Fact]
    public void TheMapperTurnsServiceObjectsIntoBoObjects()
    {
        var mapper = MapperProvider.GetMapper();
        // 5000000000 is beyond int range, so the mapped MaxModuleSizeMb must stay a long.
        var subscription = mapper.Map<Subscription>(new ValraVel.PublicProtectionService.Subscription { Name = "Pro", MaxModuleSizeMb = 5000000000, AllowProtectionSchemeOffline = true });
        Assert.Equal("Pro", subscription.Name);
        Assert.Equal(5000000000, subscription.MaxModuleSizeMb);
        Assert.True(subscription.AllowProtectionSchemeOffline);
        var id = Guid.NewGuid();
        var details = mapper.Map<ProjectShortDetails>(new ValraVel.PublicProtectionService.ProjectShortDetails
        {
            PublicId = id, ProjectName = "P", SupportEmail = "e@x", Status = ValraVel.PublicProtectionService.ProjectStatus.Suspended,
            PopupSupportType = ValraVel.PublicProtectionService.PopupSupportType.WebPage
        });
        Assert.Equal(id, details.PublicId);
        Assert.Equal("e@x", details.SupportEmail);
        // Enum values map by member, from the service's enums to the Bo enums with the same names.
        Assert.Equal(ProjectStatus.Suspended, details.Status);
        Assert.Equal(PopupSupportType.WebPage, details.PopupSupportType);
    }

    [Fact]
    public void ProxySettingsGiveTheirWebProxyAndTheIeProxyFallsBackToItsDefault()
    {
        // Default settings mean no proxy at all (null), while IeProxy yields a proxy here.
        Assert.Null(new ProxySettings().ToWebProxy());
        Assert.NotNull(new ProxySettings { ProxyType = ProxyType.IeProxy }.ToWebProxy());
        var custom = (WebProxy)new ProxySettings
        {
            ProxyType = ProxyType.Custom, UseAuthentication = true, Username = "u", Password = "p",
            Host = new ProxyHost { Address = "proxy.local", Port = 3128 }
        }.ToWebProxy();
        Assert.Equal(new Uri("http://proxy.local:3128"), custom.Address);
        // A host without a port gets 8080, and its Uri uses http.
        Assert.Equal(new Uri("http://127.0.0.1:8080"), new ProxyHost { Address = "127.0.0.1" }.Uri);
        Assert.Equal("u", ((NetworkCredential)custom.Credentials).UserName);
        // Local addresses still go through the custom proxy.
        Assert.False(custom.BypassProxyOnLocal);

        // When no IE proxy can be read, the host falls back to an empty address and port 8080.
        var host = ValraVel.Services.IeProxyService.GetProxyHost();
        Assert.Equal(string.Empty, host.Address);
        Assert.Equal(8080, host.Port);
    }

    [Fact]
    public void TheHelpersSerializeHashFindConvertAndCopy()
    {
        Directory.CreateDirectory(_root);
        string file = Path.Combine(_root, "list.xml");
        string error;
        // The saved XML must be readable by a plain DataContractSerializer for string[].
        Assert.True(ContractSerializer.TrySaveWithTypes(file, new[] { "a", "b" }, typeof(string[]), null, out error));
        object back;
        Assert.True(ContractSerializer.TryLoad(File.ReadAllBytes(file), new DataContractSerializer(typeof(string[])), out back, out error));
        Assert.Equal(new[] { "a", "b" }, (string[])back);
        // A single byte is not XML, so TryLoad returns false and fills in the error text instead
        // of throwing.
        Assert.False(ContractSerializer.TryLoad(new byte[] { 1 }, new DataContractSerializer(typeof(string[])), out back, out error));
        Assert.NotNull(error);

        // The digest is written as lowercase hex, two digits per byte, and compared with a fixed
        // expected value.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", string.Concat(new Md5Hasher().ComputeHash(new byte[] { 97, 98, 99 }).Select(b => b.ToString("x2"))));

        var list = new ListView();
        var tag = new object();
        list.Items.Add(new ListViewItem("x") { Tag = tag });
        ListViewItem item;
        // Items are matched by the Tag reference, so a fresh object finds nothing.
        Assert.True(ListViewHelper.FindItemByTag(list, tag, out item));
        Assert.False(ListViewHelper.FindItemByTag(list, new object(), out item));

        // Right is Left plus Width, 10 + 30 = 40, and the conversions to Size and back to
        // Rectangle keep all four values.
        var bounds = (RectangleBounds)new Rectangle(10, 20, 30, 40);
        Assert.Equal(40, bounds.Right);
        Assert.Equal(new Size(30, 40), (Size)bounds);
        Assert.Equal(new Rectangle(10, 20, 30, 40), (Rectangle)bounds);

        var project = new ItProject(null, "Editor", Guid.NewGuid());
        // An automatic module lives in its project's automatic-modules folder, which is found by
        // the project name.
        Assert.Equal(Path.Combine(ItpCommon.Constants.Folders.GetProject_ModulesAutomatic("Editor"), "m.dll"),
            ProjectModulePaths.GetModulePath(project, new ProjectModule { FileName = "m.dll" }));

        var trial = new TrialPeriod { LimitOfLaunches = true, LaunchesQuantity = 5 };
        // With no length set, the trial is 14 days counted in minutes: 14 × 24 × 60 = 20160.
        Assert.Equal(14 * 24 * 60, trial.ToTrialInfo().TrialMinutes);
        Assert.True(trial.ToTrialInfo().UseLaunchesLimit);
        var copy = new TrialPeriod { Enabled = false };
        // Update copies the other period's settings over this one, Enabled included.
        copy.Update(trial);
        Assert.True(copy.Enabled);
        Assert.Equal(5, copy.LaunchesQuantity);

        // The conversion to the other key type keeps the vector.
        var key = new SymmetricKey { Key = new byte[] { 1 }, Vector = new byte[] { 2 } }.ToSymmetricKey();
        Assert.Equal(new byte[] { 2 }, key.Vector);
    }

    [Fact]
    public void TheFirstInstanceIsNotSentAway()
    {
        // The first call returns false, so the first instance may go on; a second call in the same
        // process returns true.
        Assert.False(StartupGuard.EnsureSingleInstance(false));
        Assert.True(StartupGuard.EnsureSingleInstance(false));
    }
}
