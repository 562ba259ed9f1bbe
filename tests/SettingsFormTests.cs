/*
 * Exercises the project settings dialog through its private controls and handlers. A helper
 * creates a project under a fresh account and shows the form. The test changes controls and
 * invokes the OK or Cancel handler by reflection. Saved values are checked by reloading the
 * project manager for that account. Cancel, registration-type switching, stored minutes outside
 * the range, and the browse and link actions are checked on the live form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValraVel.Bo;
using ValraVel.Constants;
using ValraVel.Project;
using Xunit;

public class SettingsFormTests
{
    private static ItProject MakeProject(out AccountsManager.AccountItem account)
    {
        // A random account name keeps each test's persisted projects apart, since saved data is
        // reloaded per account.
        account = new AccountsManager.AccountItem("formtester" + Guid.NewGuid().ToString("N"), "pw");
        var manager = new ProjectManager();
        manager.SetOwner(account);
        ItProject project;
        manager.GetPossibleProject("Editor", "Editor Pro", Guid.NewGuid(), out project);
        // WebPage support is what makes rbWeb checked and the email box disabled when the form
        // opens.
        project.SetDetails(new ProjectShortDetails
        {
            ProjectName = "Editor", PurchaseLicensesPage = "https://shop/buy", PurchaseRenewalsPage = "https://shop/renew",
            PopupSupportType = PopupSupportType.WebPage, SupportEmail = "help@example.com", SupportPage = "https://help"
        });
        return project;
    }

    private static T Field<T>(Form p, string name)
    {
        return (T)typeof(SettingsForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
    }

    /// <summary>
    /// Looks the handler up by its exact argument type, so handlers taking EventArgs and
    /// LinkLabelLinkClickedEventArgs resolve to different methods; the sender is null.
    /// </summary>
    private static void Handler(Form p, string name, object args)
    {
        typeof(SettingsForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null,
            new[] { typeof(object), args.GetType() }, null).Invoke(p, new[] { null, args });
    }

    /// <summary>
    /// Showing matters because a control's Visible reads false while its parent form is hidden;
    /// callers dispose the form.
    /// </summary>
    private static SettingsForm Open(ItProject p)
    {
        var form = new SettingsForm(p);
        form.Show();
        return form;
    }

    [Fact]
    public void OkSavesTheSettingsAndCancelChangesNothing()
    {
        AccountsManager.AccountItem account;
        var project = MakeProject(out account);
        using (var form = Open(project))
        {
            Assert.Equal("https://shop/buy", Field<TextBox>(form, "tbLicensesLink").Text);
            Assert.True(Field<RadioButton>(form, "rbWeb").Checked);
            Assert.False(Field<TextBox>(form, "tbEmail").Enabled);
            Field<CheckBox>(form, "cbUseTopMostFlag").Checked = true;
            Field<CheckBox>(form, "cbUseAutoClose").Checked = true;
            Field<NumericUpDown>(form, "numAutoCloseMins").Value = 10;
            // The index is cast from the enum, so the combo's items must be listed in enum order.
            Field<ComboBox>(form, "comboRegType").SelectedIndex = (int)ShowRegistrationPopupType.AfterNthTrialRun;
            Field<NumericUpDown>(form, "numRegValue").Value = 5;
            // This radio is saved as HowToClose CloseSoftware.
            Field<RadioButton>(form, "rbRegOnFailStartup").Checked = true;
            Handler(form, "bnOk_Click", EventArgs.Empty);
            Assert.Equal(DialogResult.OK, form.DialogResult);
        }

        ProjectManager saved;
        Assert.True(ProjectManager.TryLoad(account, out saved));
        project = saved.GetProjList().Single();
        var settings = project.GetSettings();
        Assert.True(settings.UseTopMostFlag.Value);
        Assert.Equal(10, settings.AutoCloseMins);
        Assert.Equal(ShowRegistrationPopupType.AfterNthTrialRun, settings.ShowRegistrationType);
        Assert.Equal(5, settings.ShowRegistrationTypeValue);
        Assert.Equal(PopupCloseBehavior.CloseSoftware, settings.HowToClose);

        // The reopened form shows the saved count of 5; settings still points at the reloaded
        // project's object, and the asserts after Cancel show it kept the earlier values.
        using (var form = Open(project))
        {
            Assert.Equal(5, Field<NumericUpDown>(form, "numRegValue").Value);
            Field<CheckBox>(form, "cbUseTopMostFlag").Checked = false;
            Field<NumericUpDown>(form, "numAutoCloseMins").Value = 20;
            Handler(form, "bnCancel_Click", EventArgs.Empty);
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
        }
        Assert.True(settings.UseTopMostFlag.Value);
        Assert.Equal(10, settings.AutoCloseMins);
    }

    [Fact]
    public void ChangingTheRegistrationTypeResetsTheCountAndShowsItOnlyForCountTypes()
    {
        AccountsManager.AccountItem account;
        var project = MakeProject(out account);
        // Seeds a count-based registration type with value 7, so the form opens showing 7 and that
        // type's unit text.
        project.GetSettings().ShowRegistrationType = ShowRegistrationPopupType.AfterNthTrialDayExpired;
        project.GetSettings().ShowRegistrationTypeValue = 7;
        using (var form = Open(project))
        {
            var count = Field<NumericUpDown>(form, "numRegValue");
            var unit = Field<Label>(form, "lbMinutes");
            var combo = Field<ComboBox>(form, "comboRegType");
            Assert.Equal(7, count.Value);
            Assert.True(count.Visible);
            Assert.Equal(ResourceStrings.Decode(-450035974), unit.Text);

            // A type without a count hides both the number box and its unit label.
            combo.SelectedIndex = (int)ShowRegistrationPopupType.NoPopup;
            Assert.False(count.Visible);
            Assert.False(unit.Visible);

            // Switching to another count type resets the count to 1 instead of keeping 7, and
            // changes the unit text.
            combo.SelectedIndex = (int)ShowRegistrationPopupType.AfterNthTrialRun;
            Assert.Equal(1, count.Value);
            Assert.True(count.Visible);
            Assert.Equal(ResourceStrings.Decode(-450036017), unit.Text);
        }
    }

    [Fact]
    public void SavedMinutesOutsideTheRangeAreIgnored()
    {
        AccountsManager.AccountItem account;
        var project = MakeProject(out account);
        project.GetSettings().UseAutoClose = true;
        // 90 is outside what the control accepts, so the form ignores it and keeps 3 while still
        // checking the auto-close box.
        project.GetSettings().AutoCloseMins = 90;
        using (var form = Open(project))
        {
            Assert.True(Field<CheckBox>(form, "cbUseAutoClose").Checked);
            Assert.Equal(3, Field<NumericUpDown>(form, "numAutoCloseMins").Value);
        }
    }

    [Fact]
    public void BrowseButtonsOpenTheLinksAndLinkLabelsTheProjectsEditPage()
    {
        AccountsManager.AccountItem account;
        var project = MakeProject(out account);
        string log = Path.GetTempFileName();
        // Opened links are expected as lines in the file named by XDG_OPEN_LOG; each wait counts
        // lines because the opening runs asynchronously.
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
        using (var form = Open(project))
        {
            Handler(form, "bnBrowseRenewals_Click", EventArgs.Empty);
            AccountsTests.WaitFor(() => File.ReadAllLines(log).Length == 1);
            // The link label opens the site's edit page for the project's PublicId, not a link
            // stored in the settings.
            Handler(form, "linkLicenses_Click", new LinkLabelLinkClickedEventArgs(null));
            AccountsTests.WaitFor(() => File.ReadAllLines(log).Length == 2);
        }
        Assert.Equal(new[] { "https://shop/renew", ValraVel.Properties.Settings.Default.SiteAddress + "/projects/edit/" + project.PublicId },
            File.ReadAllLines(log));
    }
}
