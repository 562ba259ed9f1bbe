/*
 * Shows one project's popup settings in a fixed dialog. Load copies the stored settings into the
 * controls, OK copies the editable ones back and saves the project, and Cancel closes without
 * writing. The purchase and support fields only display stored values: their browse buttons open
 * the stored links, and the link labels open the online edit page. comboRegType and
 * UpdateRegValueVisibility together decide whether numRegValue is shown, and that visibility also
 * decides whether OK stores the count.
 */
#region

using System;
using System.ComponentModel;
using ValraVel.Constants;
using ValraVel.Project;
using ItpCommon;
using ItpCommon.Constants;
using ItpCommon.Services.LocalSystem;
using System.Drawing;
using System.Windows.Forms;

#endregion

public sealed class SettingsForm : Form
{
    /// <summary>
    /// Every handler reaches the settings through GetSettings on each access rather than through a
    /// cached copy.
    /// </summary>
    private readonly ItProject _project;
    private Button bnBrowsePurchase;
    private Button bnBrowseRenewals;
    private Button bnCancel;
    private Button bnOk;
    private IContainer components;
    private Label label1;
    private Label label10;
    private Label label2;
    private Label label4;
    private Label label5;
    private Label label8;
    private LinkLabel linkLabelClickEmailType;
    private LinkLabel linkLabelClickWebType;
    private LinkLabel linkLabelClickLicenses;
    private LinkLabel linkLabelClickRenewals;
    private Label lbMinutes;
    private TextBox tbLicensesLink;
    private TextBox tbRenewalsLink;
    private TextBox tbEmail;
    private TextBox tbWebPage;
    private RadioButton rbEmail;
    private RadioButton rbWeb;
    private GroupBox grpBoxPurchases;
    private GroupBox grpBoxSupport;
    private GroupBox grpBoxPopup;
    private RadioButton rbRegOnEveryStartup;
    private RadioButton rbRegOnFailStartup;
    private Label label9;
    private CheckBox cbUseTopMostFlag;
    private GroupBox grpBoxTime;
    private ComboBox comboRegType;
    private ComboBox comboActType;
    private Label label6;
    private Label label7;
    private NumericUpDown numRegValue;
    private CheckBox cbUseAutoClose;
    private NumericUpDown numAutoCloseMins;
    private Label label15;

    #region Initialization

    /// <summary>
    /// The project is kept for the dialog's lifetime. Its settings are read on Load and changed
    /// only by OK.
    /// </summary>
    public SettingsForm(ItProject p)
    {
        InitializeComponent();
        Icon = AppAssets.GetAppIcon();
        // Every handler, Load included, dereferences _project, so it must be non-null before the
        // dialog is shown.
        _project = p;
    }

    #endregion
    #region Private Methods

    private void bnBrowsePurchase_Click(object p, EventArgs x)
    {
        // Opens the stored link itself, which Load also copied into tbLicensesLink.
        DefaultBrowser.OpenUrl(_project.GetSettings().Purchases.Licenses);
    }

    private void bnBrowseRenewals_Click(object p, EventArgs x)
    {
        DefaultBrowser.OpenUrl(_project.GetSettings().Purchases.Renewals);
    }

    /// <summary>
    /// Runs once as the form first loads. Each optional setting touches its control only when it
    /// has a value; otherwise the designer default stays.
    /// </summary>
    private void SettingsForm_Load(object p, EventArgs x)
    {
        tbLicensesLink.Text = _project.GetSettings().Purchases.Licenses;
        tbRenewalsLink.Text = _project.GetSettings().Purchases.Renewals;

        // An unset flag leaves the box unchecked, its designer default.
        if (_project.GetSettings().UseTopMostFlag.HasValue)
            cbUseTopMostFlag.Checked = _project.GetSettings().UseTopMostFlag.Value;

        // AutoCloseMins is read only when UseAutoClose has a value, so stored minutes alone are
        // ignored while the flag is unset.
        if (_project.GetSettings().UseAutoClose.HasValue)
        {
            cbUseAutoClose.Checked = _project.GetSettings().UseAutoClose.Value;

            if (_project.GetSettings().AutoCloseMins.HasValue)
            {
                // Out-of-range minutes (allowed range 3 to 60) are ignored and the control keeps
                // its default of 3, because assigning them to Value would throw.
                if ((_project.GetSettings().AutoCloseMins.Value >= numAutoCloseMins.Minimum) && (_project.GetSettings().AutoCloseMins.Value <= numAutoCloseMins.Maximum))
                {
                    numAutoCloseMins.Value = _project.GetSettings().AutoCloseMins.Value;
                }
            }
        }

        // comboActType has two items, so a stored value below -1 or above 1 makes the
        // SelectedIndex setter throw.
        if (_project.GetSettings().ShowActivationType.HasValue)
            comboActType.SelectedIndex = (int)_project.GetSettings().ShowActivationType.Value;

        if (_project.GetSettings().ShowRegistrationType.HasValue)
        {
            // Detached while SelectedIndex is set, so the change handler does not run and force
            // numRegValue to 1; the saved count is restored a few lines below.
            comboRegType.SelectedIndexChanged -= comboRegType_SelectedIndexChanged;
            // comboRegType has four items, so the valid stored range is -1 to 3.
            comboRegType.SelectedIndex = (int)_project.GetSettings().ShowRegistrationType.Value;

            comboRegType.SelectedIndexChanged += comboRegType_SelectedIndexChanged;

            // Called directly because the handler was detached: this still shows or hides
            // numRegValue and lbMinutes for the loaded type.
            UpdateRegValueVisibility(_project.GetSettings().ShowRegistrationType.Value);
        }

		// Must run after the visibility update above, or the value would be overwritten by the
		// reset to 1. Values above 200, the control's Maximum, make the Value setter throw.
		if (_project.GetSettings().ShowRegistrationTypeValue.HasValue)
			numRegValue.Value = _project.GetSettings().ShowRegistrationTypeValue.Value;
		// Both radio buttons are disabled in the designer, so they only display the stored support
		// type; any other type leaves both unchecked.
		rbEmail.Checked = (_project.GetSettings().Support.SupportType == PopupSupportType.Email);
        rbWeb.Checked = (_project.GetSettings().Support.SupportType == PopupSupportType.WebPage);
        tbEmail.Text = _project.GetSettings().Support.Email;
        // Each text box is enabled only together with its radio button.
        tbEmail.Enabled = rbEmail.Checked;
		rbRegOnEveryStartup.Checked = (_project.GetSettings().HowToClose == PopupCloseBehavior.CloseWindow);
		rbRegOnFailStartup.Checked = (_project.GetSettings().HowToClose == PopupCloseBehavior.CloseSoftware);
		tbWebPage.Text = _project.GetSettings().Support.WebPage;
        tbWebPage.Enabled = rbWeb.Checked;
}
    /// <summary>
    /// Copies every editable control back into the settings; the read-only purchase and support
    /// values are never written.
    /// </summary>
    private void bnOk_Click(object p, EventArgs x)
    {
        // The casts expect combo indexes to match the enum order. An index of -1, meaning nothing
        // selected, is stored as is.
        _project.GetSettings().ShowActivationType = (ShowActivationPopupType)comboActType.SelectedIndex;
		_project.GetSettings().ShowRegistrationType = (ShowRegistrationPopupType)comboRegType.SelectedIndex;
		
		// The count is saved only for types that show numRegValue; for the others the previously
		// stored count is kept.
		if (numRegValue.Visible)
			_project.GetSettings().ShowRegistrationTypeValue = (int) numRegValue.Value;
		
		// Nullable flags become definite here: a flag that was unset is saved as false when its
		// box stays unchecked.
		_project.GetSettings().UseTopMostFlag = cbUseTopMostFlag.Checked;
        _project.GetSettings().UseAutoClose = cbUseAutoClose.Checked;
        // Stored even when auto close is unchecked, so the minutes survive turning the option off
        // and on again.
        _project.GetSettings().AutoCloseMins = (int) numAutoCloseMins.Value;

        // If neither radio button is checked, which happens when the loaded HowToClose matches
        // neither case, the stored behavior is left as it was.
        if (rbRegOnEveryStartup.Checked)
            _project.GetSettings().HowToClose = PopupCloseBehavior.CloseWindow;

        if (rbRegOnFailStartup.Checked)
            _project.GetSettings().HowToClose = PopupCloseBehavior.CloseSoftware;

		// Settings are written to the project before the dialog closes with OK. Cancel changes
		// nothing.
		_project.Save();

		// Set only after Save returns, so a failing Save never reports OK.
		DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// bnCancel also carries DialogResult.Cancel from the designer, so the dialog closes with
    /// Cancel even without this handler.
    /// </summary>
    private void bnCancel_Click(object p, EventArgs x) => DialogResult = DialogResult.Cancel;

    #endregion
    /// <summary>
    /// Runs only when the user changes the registration type: the count-based types start again at
    /// 1. The other types keep their value, but it is hidden and not saved.
    /// </summary>
    private void comboRegType_SelectedIndexChanged(object p, EventArgs x)
    {
        var selectedType = (ShowRegistrationPopupType)comboRegType.SelectedIndex;

        switch (selectedType)
        {
            case ShowRegistrationPopupType.AfterNthTrialDayExpired:
                numRegValue.Value = 1;

                break;

            case ShowRegistrationPopupType.AfterNthTrialRun:
                numRegValue.Value = 1;

                break;

        }

        // Runs for every type, so picking a type without a count hides the box again.
        UpdateRegValueVisibility(selectedType);
    }

    /// <summary>
    /// Shows the count box and its unit label only for the two count-based types. The label text
    /// differs between days and runs.
    /// </summary>
    private void UpdateRegValueVisibility(ShowRegistrationPopupType p)
    {
        // A type with no case here leaves the visibility and label text as they were.
        switch (p)
        {
            case ShowRegistrationPopupType.NoPopup:
            case ShowRegistrationPopupType.WantsSubscription:
                numRegValue.Visible = false;
                lbMinutes.Visible = false;
                break;

            case ShowRegistrationPopupType.AfterNthTrialDayExpired:
                numRegValue.Visible = true;
				lbMinutes.Text = ResourceStrings.Decode(-450035974);
				lbMinutes.Visible = true;
                break;

            case ShowRegistrationPopupType.AfterNthTrialRun:
                numRegValue.Visible = true;
				lbMinutes.Text = ResourceStrings.Decode(-450036017);
				lbMinutes.Visible = true;
                break;
        }
    }
    /// <summary>
    /// All four links open the same online project edit page. The support and purchase fields here
    /// are read-only.
    /// </summary>
    private void linkEmail_Click(object p, LinkLabelLinkClickedEventArgs x) => DefaultBrowser.OpenUrl(SiteLinks.EditProject(_project.GetProjectId()));

    private void linkWebPage_Click(object p, LinkLabelLinkClickedEventArgs x) => DefaultBrowser.OpenUrl(SiteLinks.EditProject(_project.GetProjectId()));

    private void linkLicenses_Click(object p, LinkLabelLinkClickedEventArgs x) => DefaultBrowser.OpenUrl(SiteLinks.EditProject(_project.GetProjectId()));

    private void linkRenewals_Click(object p, LinkLabelLinkClickedEventArgs x) => DefaultBrowser.OpenUrl(SiteLinks.EditProject(_project.GetProjectId()));

    protected override void Dispose(bool disposing)
    {
        // components is never assigned in InitializeComponent, so this branch is skipped and only
        // base.Dispose runs.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds, places and wires every control, with layout suspended until the end. It sets the
    /// ranges Load relies on: numAutoCloseMins runs 3 to 60 starting at 3, and numRegValue goes up
    /// to 200 with the default minimum of 0. It attaches comboRegType_SelectedIndexChanged, which
    /// Load detaches for a moment, and the Load handler itself. Control names and texts come from
    /// ResourceStrings.Decode.
    /// </summary>
    private void InitializeComponent()
    {
        bnBrowseRenewals = new Button();
        bnBrowsePurchase = new Button();
        tbRenewalsLink = new TextBox();
        label1 = new Label();
        label2 = new Label();
        tbLicensesLink = new TextBox();
        label4 = new Label();
        label5 = new Label();
        grpBoxPurchases = new GroupBox();
        linkLabelClickRenewals = new LinkLabel();
        linkLabelClickLicenses = new LinkLabel();
        grpBoxSupport = new GroupBox();
        linkLabelClickWebType = new LinkLabel();
        linkLabelClickEmailType = new LinkLabel();
        tbWebPage = new TextBox();
        tbEmail = new TextBox();
        rbWeb = new RadioButton();
        rbEmail = new RadioButton();
        label8 = new Label();
        label9 = new Label();
        bnCancel = new Button();
        bnOk = new Button();
        grpBoxPopup = new GroupBox();
        rbRegOnFailStartup = new RadioButton();
        rbRegOnEveryStartup = new RadioButton();
        label10 = new Label();
        cbUseTopMostFlag = new CheckBox();
        grpBoxTime = new GroupBox();
        lbMinutes = new Label();
        numRegValue = new NumericUpDown();
        comboRegType = new ComboBox();
        comboActType = new ComboBox();
        label6 = new Label();
        label7 = new Label();
        cbUseAutoClose = new CheckBox();
        numAutoCloseMins = new NumericUpDown();
        label15 = new Label();
        grpBoxPurchases.SuspendLayout();
        grpBoxSupport.SuspendLayout();
        grpBoxPopup.SuspendLayout();
        grpBoxTime.SuspendLayout();
        ((ISupportInitialize)numRegValue).BeginInit();
        ((ISupportInitialize)numAutoCloseMins).BeginInit();
        SuspendLayout();
        // bnBrowseRenewals
        bnBrowseRenewals.Image = AppAssets.GetBrowseImage();
        bnBrowseRenewals.ImeMode = ImeMode.NoControl;
        bnBrowseRenewals.Location = new Point(520, 95);
        bnBrowseRenewals.Name = ResourceStrings.Decode(-450036027);
        bnBrowseRenewals.Size = new Size(24, 24);
        bnBrowseRenewals.TabIndex = 6;
        bnBrowseRenewals.UseVisualStyleBackColor = true;
        bnBrowseRenewals.Click += bnBrowseRenewals_Click;
        // bnBrowsePurchase
        bnBrowsePurchase.Image = AppAssets.GetBrowseImage();
        bnBrowsePurchase.ImeMode = ImeMode.NoControl;
        bnBrowsePurchase.Location = new Point(520, 33);
        bnBrowsePurchase.Name = ResourceStrings.Decode(-450039516);
        bnBrowsePurchase.Size = new Size(24, 24);
        bnBrowsePurchase.TabIndex = 2;
        bnBrowsePurchase.UseVisualStyleBackColor = true;
        bnBrowsePurchase.Click += bnBrowsePurchase_Click;
        // tbRenewalsLink
        tbRenewalsLink.Location = new Point(36, 95);
        tbRenewalsLink.Name = ResourceStrings.Decode(-450039547);
        tbRenewalsLink.ReadOnly = true;
        tbRenewalsLink.Size = new Size(479, 22);
        tbRenewalsLink.TabIndex = 5;
        // label1
        label1.AutoSize = true;
        label1.Font = new Font(ResourceStrings.Decode(-450039447), 12f, FontStyle.Italic, GraphicsUnit.Pixel);
        label1.ForeColor = SystemColors.ControlDarkDark;
        label1.ImeMode = ImeMode.NoControl;
        label1.Location = new Point(38, 119);
        label1.Name = ResourceStrings.Decode(-450043727);
        label1.Size = new Size(191, 15);
        label1.TabIndex = 7;
        label1.Text = ResourceStrings.Decode(-450039437);
        // label2
        label2.AutoSize = true;
        label2.ImeMode = ImeMode.NoControl;
        label2.Location = new Point(37, 79);
        label2.Name = ResourceStrings.Decode(-450039385);
        label2.Size = new Size(253, 14);
        label2.TabIndex = 4;
        label2.Text = ResourceStrings.Decode(-450039368);
        // tbLicensesLink
        tbLicensesLink.Location = new Point(36, 33);
        tbLicensesLink.Name = ResourceStrings.Decode(-450039325);
        tbLicensesLink.ReadOnly = true;
        tbLicensesLink.Size = new Size(479, 22);
        tbLicensesLink.TabIndex = 1;
        // label4
        label4.AutoSize = true;
        label4.Font = new Font(ResourceStrings.Decode(-450039447), 12f, FontStyle.Italic, GraphicsUnit.Pixel);
        label4.ForeColor = SystemColors.ControlDarkDark;
        label4.ImeMode = ImeMode.NoControl;
        label4.Location = new Point(38, 57);
        label4.Name = ResourceStrings.Decode(-450043774);
        label4.Size = new Size(207, 15);
        label4.TabIndex = 3;
        label4.Text = ResourceStrings.Decode(-450039353);
        // label5
        label5.AutoSize = true;
        label5.ImeMode = ImeMode.NoControl;
        label5.Location = new Point(37, 18);
        label5.Name = ResourceStrings.Decode(-450039753);
        label5.Size = new Size(195, 14);
        label5.TabIndex = 0;
        label5.Text = ResourceStrings.Decode(-450039800);
        // grpBoxPurchases
        grpBoxPurchases.Controls.Add(tbLicensesLink);
        grpBoxPurchases.Controls.Add(linkLabelClickRenewals);
        grpBoxPurchases.Controls.Add(linkLabelClickLicenses);
        grpBoxPurchases.Controls.Add(bnBrowseRenewals);
        grpBoxPurchases.Controls.Add(label5);
        grpBoxPurchases.Controls.Add(bnBrowsePurchase);
        grpBoxPurchases.Controls.Add(label4);
        grpBoxPurchases.Controls.Add(tbRenewalsLink);
        grpBoxPurchases.Controls.Add(label1);
        grpBoxPurchases.Controls.Add(label2);
        grpBoxPurchases.Location = new Point(12, 12);
        grpBoxPurchases.Name = ResourceStrings.Decode(-450043643);
        grpBoxPurchases.Size = new Size(577, 154);
        grpBoxPurchases.TabIndex = 0;
        grpBoxPurchases.TabStop = false;
        grpBoxPurchases.Text = ResourceStrings.Decode(-450039681);
        // linkLabelClickRenewals
        linkLabelClickRenewals.AutoSize = true;
        linkLabelClickRenewals.Location = new Point(487, 120);
        linkLabelClickRenewals.Name = ResourceStrings.Decode(-450039738);
        linkLabelClickRenewals.Size = new Size(28, 14);
        linkLabelClickRenewals.TabIndex = 6;
        linkLabelClickRenewals.TabStop = true;
        linkLabelClickRenewals.Text = ResourceStrings.Decode(-450039641);
        linkLabelClickRenewals.LinkClicked += linkRenewals_Click;
        // linkLabelClickLicenses
        linkLabelClickLicenses.AutoSize = true;
        linkLabelClickLicenses.Location = new Point(487, 58);
        linkLabelClickLicenses.Name = ResourceStrings.Decode(-450039622);
        linkLabelClickLicenses.Size = new Size(28, 14);
        linkLabelClickLicenses.TabIndex = 6;
        linkLabelClickLicenses.TabStop = true;
        linkLabelClickLicenses.Text = ResourceStrings.Decode(-450039641);
        linkLabelClickLicenses.LinkClicked += linkLicenses_Click;
        // grpBoxSupport
        grpBoxSupport.Controls.Add(linkLabelClickWebType);
        grpBoxSupport.Controls.Add(linkLabelClickEmailType);
        grpBoxSupport.Controls.Add(tbWebPage);
        grpBoxSupport.Controls.Add(tbEmail);
        grpBoxSupport.Controls.Add(rbWeb);
        grpBoxSupport.Controls.Add(rbEmail);
        grpBoxSupport.Controls.Add(label8);
        grpBoxSupport.Controls.Add(label9);
        grpBoxSupport.Location = new Point(12, 398);
        grpBoxSupport.Name = ResourceStrings.Decode(-450039653);
        grpBoxSupport.Size = new Size(577, 152);
        grpBoxSupport.TabIndex = 3;
        grpBoxSupport.TabStop = false;
        grpBoxSupport.Text = ResourceStrings.Decode(-450039573);
        // linkLabelClickWebType
        linkLabelClickWebType.AutoSize = true;
        linkLabelClickWebType.Location = new Point(487, 130);
        linkLabelClickWebType.Name = ResourceStrings.Decode(-450039563);
        linkLabelClickWebType.Size = new Size(28, 14);
        linkLabelClickWebType.TabIndex = 6;
        linkLabelClickWebType.TabStop = true;
        linkLabelClickWebType.Text = ResourceStrings.Decode(-450039641);
        linkLabelClickWebType.LinkClicked += linkWebPage_Click;
        // linkLabelClickEmailType
        linkLabelClickEmailType.AutoSize = true;
        linkLabelClickEmailType.Location = new Point(317, 65);
        linkLabelClickEmailType.Name = ResourceStrings.Decode(-450039592);
        linkLabelClickEmailType.Size = new Size(28, 14);
        linkLabelClickEmailType.TabIndex = 6;
        linkLabelClickEmailType.TabStop = true;
        linkLabelClickEmailType.Text = ResourceStrings.Decode(-450039641);
        linkLabelClickEmailType.LinkClicked += linkEmail_Click;
        // tbWebPage
        tbWebPage.Location = new Point(31, 106);
        tbWebPage.Name = ResourceStrings.Decode(-450039007);
        tbWebPage.ReadOnly = true;
        tbWebPage.Size = new Size(484, 22);
        tbWebPage.TabIndex = 4;
        // tbEmail
        tbEmail.Location = new Point(31, 41);
        tbEmail.Name = ResourceStrings.Decode(-450039032);
        tbEmail.ReadOnly = true;
        tbEmail.Size = new Size(314, 22);
        tbEmail.TabIndex = 1;
        // rbWeb
        rbWeb.Enabled = false;
        rbWeb.ImeMode = ImeMode.NoControl;
        rbWeb.Location = new Point(12, 85);
        rbWeb.Name = ResourceStrings.Decode(-450039019);
        rbWeb.Size = new Size(321, 21);
        rbWeb.TabIndex = 3;
        rbWeb.TabStop = true;
        rbWeb.Text = ResourceStrings.Decode(-450038916);
        rbWeb.UseVisualStyleBackColor = true;
        // rbEmail
        rbEmail.Enabled = false;
        rbEmail.ImeMode = ImeMode.NoControl;
        rbEmail.Location = new Point(12, 20);
        rbEmail.Name = ResourceStrings.Decode(-450038969);
        rbEmail.Size = new Size(321, 21);
        rbEmail.TabIndex = 0;
        rbEmail.TabStop = true;
        rbEmail.Text = ResourceStrings.Decode(-450038960);
        rbEmail.UseVisualStyleBackColor = true;
        // label8
        label8.AutoSize = true;
        label8.Font = new Font(ResourceStrings.Decode(-450039447), 12f, FontStyle.Italic, GraphicsUnit.Pixel);
        label8.ForeColor = SystemColors.ControlDarkDark;
        label8.ImageAlign = ContentAlignment.BottomLeft;
        label8.ImeMode = ImeMode.NoControl;
        label8.Location = new Point(36, 64);
        label8.Name = ResourceStrings.Decode(-450038851);
        label8.Size = new Size(169, 15);
        label8.TabIndex = 2;
        label8.Text = ResourceStrings.Decode(-450038897);
        // label9
        label9.AutoSize = true;
        label9.Font = new Font(ResourceStrings.Decode(-450039447), 12f, FontStyle.Italic, GraphicsUnit.Pixel);
        label9.ForeColor = SystemColors.ControlDarkDark;
        label9.ImageAlign = ContentAlignment.BottomLeft;
        label9.ImeMode = ImeMode.NoControl;
        label9.Location = new Point(36, 129);
        label9.Name = ResourceStrings.Decode(-450038808);
        label9.Size = new Size(223, 15);
        label9.TabIndex = 5;
        label9.Text = ResourceStrings.Decode(-450038787);
        // bnCancel
        bnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        bnCancel.DialogResult = DialogResult.Cancel;
        bnCancel.Location = new Point(514, 562);
        bnCancel.Name = ResourceStrings.Decode(-450035959);
        bnCancel.Size = new Size(75, 23);
        bnCancel.TabIndex = 5;
        bnCancel.Text = ResourceStrings.Decode(-450035943);
        bnCancel.UseVisualStyleBackColor = true;
        bnCancel.Click += bnCancel_Click;
        // bnOk
        bnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        bnOk.Location = new Point(433, 562);
        bnOk.Name = ResourceStrings.Decode(-450035862);
        bnOk.Size = new Size(75, 23);
        bnOk.TabIndex = 4;
        bnOk.Text = ResourceStrings.Decode(-450035842);
        bnOk.UseVisualStyleBackColor = true;
        bnOk.Click += bnOk_Click;
        // grpBoxPopup
        grpBoxPopup.Controls.Add(rbRegOnFailStartup);
        grpBoxPopup.Controls.Add(rbRegOnEveryStartup);
        grpBoxPopup.Location = new Point(12, 314);
        grpBoxPopup.Name = ResourceStrings.Decode(-450039253);
        grpBoxPopup.Size = new Size(577, 74);
        grpBoxPopup.TabIndex = 2;
        grpBoxPopup.TabStop = false;
        grpBoxPopup.Text = ResourceStrings.Decode(-450039237);
        // rbRegOnFailStartup
        rbRegOnFailStartup.AutoSize = true;
        rbRegOnFailStartup.Location = new Point(12, 45);
        rbRegOnFailStartup.Name = ResourceStrings.Decode(-450039215);
        rbRegOnFailStartup.Size = new Size(134, 18);
        rbRegOnFailStartup.TabIndex = 1;
        rbRegOnFailStartup.TabStop = true;
        rbRegOnFailStartup.Text = ResourceStrings.Decode(-450039160);
        rbRegOnFailStartup.UseVisualStyleBackColor = true;
        // rbRegOnEveryStartup
        rbRegOnEveryStartup.AutoSize = true;
        rbRegOnEveryStartup.Location = new Point(12, 21);
        rbRegOnEveryStartup.Name = ResourceStrings.Decode(-450039057);
        rbRegOnEveryStartup.Size = new Size(162, 18);
        rbRegOnEveryStartup.TabIndex = 0;
        rbRegOnEveryStartup.TabStop = true;
        rbRegOnEveryStartup.Text = ResourceStrings.Decode(-450039094);
        rbRegOnEveryStartup.UseVisualStyleBackColor = true;
        // label10
        label10.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        label10.AutoSize = true;
        label10.Font = new Font(ResourceStrings.Decode(-450039447), 12f, FontStyle.Italic, GraphicsUnit.Pixel);
        label10.ForeColor = SystemColors.ControlDarkDark;
        label10.ImeMode = ImeMode.NoControl;
        label10.Location = new Point(21, 570);
        label10.Name = ResourceStrings.Decode(-450038483);
        label10.Size = new Size(355, 15);
        label10.TabIndex = 7;
        label10.Text = ResourceStrings.Decode(-450038466);
        // cbUseTopMostFlag
        cbUseTopMostFlag.AutoSize = true;
        cbUseTopMostFlag.Location = new Point(24, 179);
        cbUseTopMostFlag.Name = ResourceStrings.Decode(-450038450);
        cbUseTopMostFlag.Size = new Size(380, 18);
        cbUseTopMostFlag.TabIndex = 8;
        cbUseTopMostFlag.Text = ResourceStrings.Decode(-450038439);
        cbUseTopMostFlag.UseVisualStyleBackColor = true;
        // grpBoxTime
        grpBoxTime.Controls.Add(lbMinutes);
        grpBoxTime.Controls.Add(numRegValue);
        grpBoxTime.Controls.Add(comboRegType);
        grpBoxTime.Controls.Add(comboActType);
        grpBoxTime.Controls.Add(label6);
        grpBoxTime.Controls.Add(label7);
        grpBoxTime.Location = new Point(12, 234);
        grpBoxTime.Name = ResourceStrings.Decode(-450038383);
        grpBoxTime.Size = new Size(577, 70);
        grpBoxTime.TabIndex = 9;
        grpBoxTime.TabStop = false;
        grpBoxTime.Text = ResourceStrings.Decode(-450038303);
        // lbMinutes
        lbMinutes.Location = new Point(475, 39);
        lbMinutes.Name = ResourceStrings.Decode(-450038329);
        lbMinutes.Size = new Size(53, 22);
        lbMinutes.TabIndex = 3;
        lbMinutes.Text = ResourceStrings.Decode(-450038751);
        lbMinutes.TextAlign = ContentAlignment.MiddleLeft;
        // numRegValue
        numRegValue.Location = new Point(410, 39);
        numRegValue.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
        numRegValue.Name = ResourceStrings.Decode(-450038731);
        numRegValue.ReadOnly = true;
        numRegValue.Size = new Size(60, 22);
        numRegValue.TabIndex = 2;
        // comboRegType
        comboRegType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboRegType.FormattingEnabled = true;
        comboRegType.Items.AddRange(new object[] { ResourceStrings.Decode(-450038767), ResourceStrings.Decode(-450038667), ResourceStrings.Decode(-450038696), ResourceStrings.Decode(-450038598) });
        comboRegType.Location = new Point(232, 39);
        comboRegType.Name = ResourceStrings.Decode(-450038632);
        comboRegType.Size = new Size(172, 22);
        comboRegType.TabIndex = 1;
        comboRegType.SelectedIndexChanged += comboRegType_SelectedIndexChanged;
        // comboActType
        comboActType.DropDownStyle = ComboBoxStyle.DropDownList;
        comboActType.FormattingEnabled = true;
        comboActType.Items.AddRange(new object[] { ResourceStrings.Decode(-450038534), ResourceStrings.Decode(-450038570) });
        comboActType.Location = new Point(12, 39);
        comboActType.Name = ResourceStrings.Decode(-450037956);
        comboActType.Size = new Size(172, 22);
        comboActType.TabIndex = 1;
        // label6
        label6.AutoSize = true;
        label6.Location = new Point(229, 22);
        label6.Name = ResourceStrings.Decode(-450038016);
        label6.Size = new Size(113, 14);
        label6.TabIndex = 0;
        label6.Text = ResourceStrings.Decode(-450037995);
        // label7
        label7.AutoSize = true;
        label7.Location = new Point(9, 22);
        label7.Name = ResourceStrings.Decode(-450037896);
        label7.Size = new Size(102, 14);
        label7.TabIndex = 0;
        label7.Text = ResourceStrings.Decode(-450037939);
        // cbUseAutoClose
        cbUseAutoClose.AutoSize = true;
        cbUseAutoClose.Location = new Point(24, 203);
        cbUseAutoClose.Name = ResourceStrings.Decode(-450037934);
        cbUseAutoClose.Size = new Size(155, 18);
        cbUseAutoClose.TabIndex = 8;
        cbUseAutoClose.Text = ResourceStrings.Decode(-450037856);
        cbUseAutoClose.UseVisualStyleBackColor = true;
        // numAutoCloseMins
        numAutoCloseMins.Location = new Point(184, 201);
        numAutoCloseMins.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
        numAutoCloseMins.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
        numAutoCloseMins.Name = ResourceStrings.Decode(-450037888);
        numAutoCloseMins.Size = new Size(62, 22);
        numAutoCloseMins.TabIndex = 10;
        numAutoCloseMins.Value = new decimal(new int[] { 3, 0, 0, 0 });
        // label15
        label15.Location = new Point(251, 203);
        label15.Name = ResourceStrings.Decode(-450037781);
        label15.Size = new Size(63, 18);
        label15.TabIndex = 11;
        label15.Text = ResourceStrings.Decode(-450037773);
        label15.TextAlign = ContentAlignment.MiddleLeft;
        // SettingsForm
        AcceptButton = bnOk;
        AutoScaleMode = AutoScaleMode.None;
        CancelButton = bnCancel;
        ClientSize = new Size(601, 597);
        Controls.Add(label15);
        Controls.Add(numAutoCloseMins);
        Controls.Add(grpBoxTime);
        Controls.Add(cbUseAutoClose);
        Controls.Add(cbUseTopMostFlag);
        Controls.Add(grpBoxPopup);
        Controls.Add(bnOk);
        Controls.Add(bnCancel);
        Controls.Add(grpBoxSupport);
        Controls.Add(grpBoxPurchases);
        Controls.Add(label10);
        Font = new Font(ResourceStrings.Decode(-450037819), 12f, FontStyle.Regular, GraphicsUnit.Pixel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = ResourceStrings.Decode(-450037801);
        StartPosition = FormStartPosition.CenterParent;
        Text = ResourceStrings.Decode(-450038212);
        Load += SettingsForm_Load;
        grpBoxPurchases.ResumeLayout(false);
        grpBoxPurchases.PerformLayout();
        grpBoxSupport.ResumeLayout(false);
        grpBoxSupport.PerformLayout();
        grpBoxPopup.ResumeLayout(false);
        grpBoxPopup.PerformLayout();
        grpBoxTime.ResumeLayout(false);
        grpBoxTime.PerformLayout();
        ((ISupportInitialize)numRegValue).EndInit();
        ((ISupportInitialize)numAutoCloseMins).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
