/*
 * A modal dialog edits a copy of the caller's ProxySettings. On load, the saved proxy type checks
 * one of three radio buttons. Each button's CheckedChanged handler then refills the address, port
 * and credential fields and enables or disables them. Save builds a fresh ProxySettings from the
 * controls and closes with OK, and the caller reads it from Proxy. The HTTP and PAC choices always
 * fill the fields with fixed or system values. Only the HTTPS choice restores the stored values,
 * and only it leaves the fields editable.
 */
using System;
using System.Windows.Forms;
using ItpCore.Bo.Core;
using ItpCore.Constants;
using Label = System.Windows.Forms.Label;

namespace ItpWindows.Forms
{
    public class FormProxySettings : Form
    {
        /// <summary>
        /// Holds the copy taken in the constructor; OnSaveClick replaces it with the values read
        /// from the controls.
        /// </summary>
        private ProxySettings m_Proxy;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton rbProxyHttps;
        private System.Windows.Forms.RadioButton rbProxyHttp;
        private System.Windows.Forms.Label labelProxyType;
        private System.Windows.Forms.ComboBox cbProxyType;
        private System.Windows.Forms.Label labelProxyAddress;
        private System.Windows.Forms.TextBox tbProxyAddress;
        private System.Windows.Forms.Label labelProxyPort;
        private System.Windows.Forms.NumericUpDown nudProxyPort;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.CheckBox cbUseAuthentication;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private RadioButton rbProxyPac;

        /// <summary>
        /// The proxy is cloned so that editing and cancelling never change the caller's object;
        /// proxy must not be null.
        /// </summary>
        public FormProxySettings(ProxySettings proxy)
        {
            this.InitializeComponent();
            this.SetProxy(proxy.Clone());
            this.Icon = AppIconProvider.GetIcon();
        }

        /// <summary>
        /// After OK this holds what the user saved; after Cancel it is still the unchanged copy.
        /// </summary>
        public ProxySettings Proxy
        {
            get
            {
                return this.m_Proxy;
            }
        }

        private void SetProxy(ProxySettings value)
        {
            this.m_Proxy = value;
        }

        /// <summary>
        /// Wired to Load in InitializeComponent, so the fields are filled only once the controls
        /// exist.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            this.FillForm();
        }

        private void FillForm()
        {
            // Checking a radio button raises its CheckedChanged handler, which fills and enables
            // the fields; a proxy type outside these three cases checks no button.
            switch (this.Proxy.ProxyType)
            {
                case ProxyType.PacProxyHost:
                    this.rbProxyPac.Checked = true;
                    break;
                case ProxyType.HttpProxy:
                    this.rbProxyHttp.Checked = true;
                    break;
                case ProxyType.HttpsProxy:
                    this.rbProxyHttps.Checked = true;
                    break;
            }
            // The combo box holds a single item taken from the resources, so index 0 always
            // selects it.
            this.cbProxyType.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs from the CheckedChanged handlers, which fire both when a button is checked and when
        /// it is unchecked, so the field values depend on which of those calls runs last.
        /// </summary>
        private void FillProxyFormFields(ProxyType proxyType)
        {
            switch (proxyType)
            {
                case ProxyType.PacProxyHost:
                    // The PAC choice takes the address and port from IeProxyService and clears any
                    // credentials.
                    var host = ValraVel.Services.IeProxyService.GetProxyHost();
                    this.tbProxyAddress.Text = host.Address;
                    // NumericUpDown accepts 0 to 65535 here; a port outside that range makes this
                    // assignment throw.
                    this.nudProxyPort.Value = host.Port;
                    this.tbUsername.Text = string.Empty;
                    this.tbPassword.Text = string.Empty;
                    this.cbUseAuthentication.Checked = false;
                    break;
                case ProxyType.HttpProxy:
                    this.tbProxyAddress.Text = string.Empty;
                    // The HTTP choice always resets to an empty address, port 8080 and no
                    // authentication.
                    this.nudProxyPort.Value = 8080;
                    this.tbUsername.Text = string.Empty;
                    this.tbPassword.Text = string.Empty;
                    this.cbUseAuthentication.Checked = false;
                    break;
                case ProxyType.HttpsProxy:
                    // Only the HTTPS choice restores the values held in Proxy, so switching back
                    // to HTTPS brings back what the dialog opened with; Proxy.Host must not be
                    // null here.
                    this.tbProxyAddress.Text = this.Proxy.Host.Address;
                    this.nudProxyPort.Value = this.Proxy.Host.Port;
                    this.tbUsername.Text = this.Proxy.Username;
                    this.tbPassword.Text = this.Proxy.Password;
                    this.cbUseAuthentication.Checked = this.Proxy.UseAuthentication;
                    break;
            }
        }

        private ProxyHost GetProxyHostForm()
        {
            // The address is trimmed of spaces; the port cast from decimal always lies between 0
            // and 65535 because of the control's limits.
            return new ProxyHost()
            {
                Address = this.tbProxyAddress.Text.Trim(),
                Port = (int)this.nudProxyPort.Value
            };
        }

        /// <summary>
        /// The first checked button wins; when none is checked the result falls back to HttpProxy.
        /// </summary>
        private ProxyType GetProxyTypeForm()
        {
            if (this.rbProxyHttp.Checked)
                return ProxyType.HttpProxy;
            if (this.rbProxyHttps.Checked)
                return ProxyType.HttpsProxy;
            if (this.rbProxyPac.Checked)
                return ProxyType.PacProxyHost;
            return ProxyType.HttpProxy;
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            // A new object is built rather than changing the copy; the username is trimmed, but
            // the password is kept exactly as typed.
            this.SetProxy(new ProxySettings()
            {
                ProxyType = this.GetProxyTypeForm(),
                Host = this.GetProxyHostForm(),
                UseAuthentication = this.cbUseAuthentication.Checked,
                Username = this.tbUsername.Text.Trim(),
                Password = this.tbPassword.Text
            });
            // Setting DialogResult closes the modal dialog and makes ShowDialog return OK.
            this.DialogResult = DialogResult.OK;
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OnCheckedChangedUseAuthentication(object sender, EventArgs e)
        {
            // The credential fields are enabled only when the checkbox is ticked and HTTPS is
            // selected, so ticking it under HTTP or PAC has no effect.
            this.SetAuthenticationControlsState(this.cbUseAuthentication.Checked && this.rbProxyHttps.Checked);
        }

        private void OnHttpsProxyClick(object sender, EventArgs e)
        {
            this.FillProxyFormFields(ProxyType.HttpsProxy);
            // Passing the HTTPS button's state means the fields are editable only when HTTPS is
            // the checked choice.
            this.SetProxySettingsState(this.rbProxyHttps.Checked);
        }

        private void OnHttpProxyClick(object sender, EventArgs e)
        {
            this.FillProxyFormFields(ProxyType.HttpProxy);
            // Uses the HTTPS button's state rather than this one, so selecting HTTP leaves every
            // field disabled.
            this.SetProxySettingsState(this.rbProxyHttps.Checked);
        }

        /// <summary>
        /// Enables or disables every address, port and authentication control together.
        /// </summary>
        private void SetProxySettingsState(bool isEnabled)
        {
            this.labelProxyType.Enabled = isEnabled;
            this.cbProxyType.Enabled = isEnabled;
            this.labelProxyAddress.Enabled = isEnabled;
            this.tbProxyAddress.Enabled = isEnabled;
            this.labelProxyPort.Enabled = isEnabled;
            this.nudProxyPort.Enabled = isEnabled;
            this.labelPort.Enabled = isEnabled;
            this.cbUseAuthentication.Enabled = isEnabled;
            // cbUseAuthentication.Enabled was just set to isEnabled, so this test equals
            // isEnabled: when it is true the credential fields follow the checkbox, and when it is
            // false they are disabled.
            if (this.cbUseAuthentication.Enabled && isEnabled)
                this.SetAuthenticationControlsState(this.cbUseAuthentication.Checked);
            else
                this.SetAuthenticationControlsState(isEnabled);
        }

        private void SetAuthenticationControlsState(bool isEnabled)
        {
            this.labelUsername.Enabled = isEnabled;
            this.tbUsername.Enabled = isEnabled;
            this.labelPassword.Enabled = isEnabled;
            this.tbPassword.Enabled = isEnabled;
        }

        private void OnPacProxyClick(object sender, EventArgs e)
        {
            FillProxyFormFields(ProxyType.PacProxyHost);
            // As with HTTP, only the HTTPS button's state matters, so the PAC values appear
            // read-only.
            SetProxySettingsState(rbProxyHttps.Checked);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds container components, so this check
            // avoids a null dereference.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProxySettings));
            this.rbProxyHttps = new System.Windows.Forms.RadioButton();
            this.rbProxyHttp = new System.Windows.Forms.RadioButton();
            this.labelProxyType = new System.Windows.Forms.Label();
            this.cbProxyType = new System.Windows.Forms.ComboBox();
            this.labelProxyAddress = new System.Windows.Forms.Label();
            this.tbProxyAddress = new System.Windows.Forms.TextBox();
            this.labelProxyPort = new System.Windows.Forms.Label();
            this.nudProxyPort = new System.Windows.Forms.NumericUpDown();
            this.labelPort = new System.Windows.Forms.Label();
            this.cbUseAuthentication = new System.Windows.Forms.CheckBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.labelUsername = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.rbProxyPac = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.nudProxyPort)).BeginInit();
            this.SuspendLayout();
            // 
            // rbProxyHttps
            // 
            resources.ApplyResources(this.rbProxyHttps, "rbProxyHttps");
            this.rbProxyHttps.Name = "rbProxyHttps";
            this.rbProxyHttps.TabStop = true;
            this.rbProxyHttps.UseVisualStyleBackColor = true;
            this.rbProxyHttps.CheckedChanged += new System.EventHandler(this.OnHttpsProxyClick);
            // 
            // rbProxyHttp
            // 
            resources.ApplyResources(this.rbProxyHttp, "rbProxyHttp");
            this.rbProxyHttp.Name = "rbProxyHttp";
            this.rbProxyHttp.TabStop = true;
            this.rbProxyHttp.UseVisualStyleBackColor = true;
            this.rbProxyHttp.CheckedChanged += new System.EventHandler(this.OnHttpProxyClick);
            // 
            // labelProxyType
            // 
            resources.ApplyResources(this.labelProxyType, "labelProxyType");
            this.labelProxyType.Name = "labelProxyType";
            // 
            // cbProxyType
            // 
            this.cbProxyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProxyType.FormattingEnabled = true;
            this.cbProxyType.Items.AddRange(new object[] {
            resources.GetString("cbProxyType.Items")});
            resources.ApplyResources(this.cbProxyType, "cbProxyType");
            this.cbProxyType.Name = "cbProxyType";
            // 
            // labelProxyAddress
            // 
            resources.ApplyResources(this.labelProxyAddress, "labelProxyAddress");
            this.labelProxyAddress.Name = "labelProxyAddress";
            // 
            // tbProxyAddress
            // 
            resources.ApplyResources(this.tbProxyAddress, "tbProxyAddress");
            this.tbProxyAddress.Name = "tbProxyAddress";
            // 
            // labelProxyPort
            // 
            resources.ApplyResources(this.labelProxyPort, "labelProxyPort");
            this.labelProxyPort.Name = "labelProxyPort";
            // 
            // nudProxyPort
            // 
            resources.ApplyResources(this.nudProxyPort, "nudProxyPort");
            this.nudProxyPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nudProxyPort.Name = "nudProxyPort";
            // 
            // labelPort
            // 
            resources.ApplyResources(this.labelPort, "labelPort");
            this.labelPort.Name = "labelPort";
            // 
            // cbUseAuthentication
            // 
            resources.ApplyResources(this.cbUseAuthentication, "cbUseAuthentication");
            this.cbUseAuthentication.Name = "cbUseAuthentication";
            this.cbUseAuthentication.UseVisualStyleBackColor = true;
            this.cbUseAuthentication.CheckedChanged += new System.EventHandler(this.OnCheckedChangedUseAuthentication);
            // 
            // tbUsername
            // 
            resources.ApplyResources(this.tbUsername, "tbUsername");
            this.tbUsername.Name = "tbUsername";
            // 
            // labelUsername
            // 
            resources.ApplyResources(this.labelUsername, "labelUsername");
            this.labelUsername.Name = "labelUsername";
            // 
            // labelPassword
            // 
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.Name = "labelPassword";
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // rbProxyPac
            // 
            resources.ApplyResources(this.rbProxyPac, "rbProxyPac");
            this.rbProxyPac.Name = "rbProxyPac";
            this.rbProxyPac.TabStop = true;
            this.rbProxyPac.UseVisualStyleBackColor = true;
            this.rbProxyPac.CheckedChanged += new System.EventHandler(this.OnPacProxyClick);
            // 
            // FormProxySettings
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbUsername);
            this.Controls.Add(this.cbUseAuthentication);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.nudProxyPort);
            this.Controls.Add(this.labelProxyPort);
            this.Controls.Add(this.tbProxyAddress);
            this.Controls.Add(this.cbProxyType);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.labelProxyAddress);
            this.Controls.Add(this.labelProxyType);
            this.Controls.Add(this.rbProxyPac);
            this.Controls.Add(this.rbProxyHttp);
            this.Controls.Add(this.rbProxyHttps);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FormProxySettings";
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.nudProxyPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
