/*
 * Tests popup layout and skin storage in a fresh temp folder for each test instance. PopupLayout
 * maps popup types to file and image names and saves client sizes under a Settings folder. When no
 * size is saved, or the file holds broken XML, it falls back to a default for each type.
 * SkinRepository lists the skins under popups, filtered by their install.xml schemes, and copies,
 * renames, deletes and opens them. It also compares the develop folder and skins with a cached
 * copy to detect, sync and restore changes, and imports a whole set.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ValraVel.Bo.Settings;
using ValraVel.Constants;
using Xunit;

public class SkinTests
{
    // The hidden skin-name pattern is, with the strings' stand-in, its number.
    private static readonly string Valid = "Blue" + ResourceStrings.Decode(-450054924);
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own root.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Creates popups/&lt;name&gt; with an img subfolder and writes each file with its relative
    /// path as content, which later checks read back.
    /// </summary>
    private string MakeSkin(string name, params string[] files)
    {
        string folder = Path.Combine(_root, "popups", name);
        Directory.CreateDirectory(Path.Combine(folder, "img"));
        foreach (var file in files)
            File.WriteAllText(Path.Combine(folder, file), file);
        return folder;
    }

    [Fact]
    public void PopupLayoutKeepsASizePerPopupTypeAndFallsBackToTheDefault()
    {
        var layout = new PopupLayout(_root);
        Assert.Equal(ResourceStrings.Decode(-450056148) + ".html", PopupLayout.GetPopupFileName(PopupType.Registration));
        Assert.Equal(Path.Combine(_root, ResourceStrings.Decode(-450055731) + ".html"), layout.GetPopupPath(PopupType.Activation));
        Assert.Equal(ResourceStrings.Decode(-450055199), PopupLayout.GetImageName(PopupType.Unbind));

        // Saving Renewal twice keeps only the last size; the first save creates the Settings
        // folder.
        layout.SaveClientSize(PopupType.Activation, new Size(800, 500));
        layout.SaveClientSize(PopupType.Renewal, new Size(640, 480));
        layout.SaveClientSize(PopupType.Renewal, new Size(700, 480));
        Assert.True(Directory.Exists(Path.Combine(_root, "Settings")));
        Assert.Equal(new Size(800, 500), layout.LoadClientSize(PopupType.Activation));
        Assert.Equal(new Size(700, 480), layout.LoadClientSize(PopupType.Renewal));
        // A type with no saved size gets its default, 970 by 660 here.
        Assert.Equal(new Size(970, 660), layout.LoadClientSize(PopupType.TrialExpired));

        // An unreadable file for Registration is ignored and its default of 970 by 580 returned
        // instead of throwing.
        File.WriteAllText(Path.Combine(_root, "Settings", ResourceStrings.Decode(-450056148) + ".xml"), "<broken");
        Assert.Equal(new Size(970, 580), layout.LoadClientSize(PopupType.Registration));
    }

    [Fact]
    public void SkinsAreListedFilteredByTheirSchemesAndGetDefaultSettings()
    {
        var repository = new SkinRepository(_root, "develop", "popups");
        // Both lists are empty before any skin folder exists.
        Assert.Empty(repository.GetSkinNames(ProtectionScheme.Online));
        Assert.Empty(repository.GetSkinsWithProtection(ProtectionScheme.Online));
        MakeSkin("Plain");
        MakeSkin("OfflineOnly");
        // OfflineOnly declares Offline as its only suitable scheme.
        new PopupsSkinSettingsSerializer(Path.Combine(_root, "popups", "OfflineOnly", "install.xml")).Write(new PopupsSkinSettings
        {
            Name = "OfflineOnly",
            ProtectionSchemes = new[] { new SkinProtectionScheme(ProtectionScheme.Offline.ToString(), true) }
        });

        // GetSkinNames lists every folder whatever its schemes, whereas GetSkinsWithProtection
        // filters; Plain, without install.xml, counts as suitable for all.
        Assert.Equal(new[] { "OfflineOnly", "Plain" }, repository.GetSkinNames(ProtectionScheme.Online).OrderBy(x => x));
        Assert.Equal(new[] { "Plain" }, repository.GetSkinsWithProtection(ProtectionScheme.Online));
        Assert.Equal(new[] { "OfflineOnly", "Plain" }, repository.GetSkinsWithProtection(ProtectionScheme.Offline).OrderBy(x => x));

        // Listing wrote a default install.xml for Plain, naming every scheme as suitable and none
        // as unique.
        var written = new PopupsSkinSettingsSerializer(Path.Combine(_root, "popups", "Plain", "install.xml")).Read();
        Assert.Equal("Plain", written.Name);
        Assert.Equal(Enum.GetNames(typeof(ProtectionScheme)), written.ProtectionSchemes.Select(x => x.SchemeName));
        Assert.All(written.ProtectionSchemes, x => Assert.True(x.IsSuitable && !x.IsUnique));
    }

    [Fact]
    public void SkinsAreCopiedRenamedDeletedAndOpenedAndBadRequestsRefused()
    {
        var repository = new SkinRepository(_root, "develop", "popups");
        MakeSkin("Base", "a.html", Path.Combine("img", "b.png"));
        MakeSkin("Taken");

        // Copying is refused for an empty source or target, a target that doesn't match the name
        // pattern, a missing source, and an existing target.
        Assert.False(repository.CopySkin("", Valid));
        Assert.False(repository.CopySkin("Base", ""));
        Assert.False(repository.CopySkin("Base", "Blue"));
        Assert.False(repository.CopySkin("Missing", Valid));
        Assert.True(repository.CopySkin("Base", Valid));
        // Subfolders are copied along with their files.
        Assert.True(File.Exists(Path.Combine(_root, "popups", Valid, "img", "b.png")));
        Assert.False(repository.CopySkin("Base", Valid));

        // Renaming is refused unless the new name matches the pattern, and the old folder is gone
        // afterwards.
        Assert.False(repository.RenameSkin(Valid, "Red"));
        Assert.True(repository.RenameSkin(Valid, "Red" + Valid));
        Assert.False(Directory.Exists(Path.Combine(_root, "popups", Valid)));

        // Deleting a skin that doesn't exist raises no error.
        repository.DeleteSkin("Missing");
        repository.DeleteSkin("Red" + Valid);
        Assert.Equal(new[] { "Base", "Taken" }, repository.GetSkinNames(ProtectionScheme.Online).OrderBy(x => x));

        string log = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
        repository.OpenSkinFolder("Base");
        AccountsTests.WaitFor(() => File.ReadAllLines(log).Length == 1);
        Assert.Equal(Path.Combine(_root, "popups", "Base"), File.ReadAllText(log).Trim());
    }

    [Fact]
    public void ChangesAreSeenSyncedAndRestoredAndASkinSetImported()
    {
        var repository = new SkinRepository(_root, "develop", "popups");
        string develop = Path.Combine(_root, "develop");
        string cached = Path.Combine(_root, "cached");
        MakeSkin("Base", "a.html", "c.html");
        Directory.CreateDirectory(develop);
        File.WriteAllText(Path.Combine(develop, "main.js"), "main");
        // Whole seconds: Mono sets write times to the microsecond, losing the last tick.
        foreach (var file in Directory.GetFiles(_root, "*", SearchOption.AllDirectories))
            File.SetLastWriteTime(file, new DateTime(2025, 1, 1, 12, 0, 0));
        // The cache mirrors develop under cached/develop and all skins under cached/schema.
        FileHelper.CopyFolder(develop, Path.Combine(cached, "develop"), true);
        FileHelper.CopyFolder(Path.Combine(_root, "popups"), Path.Combine(cached, "schema"), true);
        string cachedDevelop = Path.Combine(cached, "develop"), schema = Path.Combine(cached, "schema");

        // HasChanges follows write times here: after the edit with a new time it reports a change,
        // and after SyncFileTimes realigns the times it reports none. The cached c.html still
        // holds the old content, as the restore below shows.
        repository.SyncFileTimes(cachedDevelop, schema, "Base");
        Assert.False(repository.HasChanges(cachedDevelop, schema, "Base"));
        File.WriteAllText(Path.Combine(_root, "popups", "Base", "c.html"), "edited");
        File.SetLastWriteTime(Path.Combine(_root, "popups", "Base", "c.html"), new DateTime(2025, 1, 2));
        Assert.True(repository.HasChanges(cachedDevelop, schema, "Base"));
        repository.SyncFileTimes(cachedDevelop, schema, "Base");
        Assert.False(repository.HasChanges(cachedDevelop, schema, "Base"));

        // A file added to develop counts as a change; RestoreSkin puts back the cached content and
        // removes the extra file.
        File.WriteAllText(Path.Combine(develop, "extra.js"), "extra");
        Assert.True(repository.HasChanges(cachedDevelop, schema, "Base"));
        repository.RestoreSkin(cachedDevelop, schema, "Base");
        Assert.Equal("c.html", File.ReadAllText(Path.Combine(_root, "popups", "Base", "c.html")));
        Assert.False(File.Exists(Path.Combine(develop, "extra.js")));
        // A skin that the schema does not hold is kept.
        MakeSkin("Local", "l.html");
        repository.RestoreSkin(cachedDevelop, schema, "Local");
        Assert.True(File.Exists(Path.Combine(_root, "popups", "Local", "l.html")));

        // Importing a folder that doesn't exist fails; importing a copy of the cache replaces the
        // root's contents, leaving only develop and schema.
        Assert.False(repository.ImportSkin(Path.Combine(_root, "nothing")));
        string import = _root + "-import";
        FileHelper.CopyFolder(cached, import, false);
        Assert.True(repository.ImportSkin(import));
        Assert.Equal(new[] { "develop", "schema" }, Directory.GetDirectories(_root).Select(Path.GetFileName).OrderBy(x => x));
    }
}
