/*
 * Lets the user switch the account between Regular, Ultrasafe and UltrasafeMax. UltrasafeMax
 * requires a passphrase that is entered twice. On Load, a background check asks whether the backup
 * server already holds files for the account. If it does, or if the check fails, or if the account
 * signs in by SSO, every option is disabled and a warning is shown. The apply button is enabled
 * only while the selected type differs from currentSecurityType. Applying runs ChangeAccountType
 * in the background, then saves the account and updates currentSecurityType on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.UserControls.Options
{
    public class OptionsChangeAccountType : VALSAFENUserControl, IOptionsPage
    {
        private readonly Account account;
        private readonly IAccountRepository accountRepository;
        /// <summary>
        /// Holds the last type that was applied. Unlike the readonly account fields, it is updated
        /// after each successful change.
        /// </summary>
        private SecurityType currentSecurityType;
        private IContainer components;
        private Label lblCaption;
        private TableLayoutPanel tlpMain;
        private TextBox txtConfirmPassphrase;
        private Label lblConfirmPassphrase;
        private TextBox txtPassphrase;
        private Label lblPassphrase;
        private Label lblMixedDescription;
        private RadioButton rbMixed;
        private Label lblStandardDescription;
        private RadioButton rbStandard;
        private RadioButton rbPassphrase;
        protected ColorButton btnApplyChanges;
        private Panel pnlSeparator;
        private TableLayoutPanel tlpWarning;
        private Label lblWarning;
        private TableLayoutPanel tlpCurrentType;
        private Label lblCurrentTypeCaption;
        private Label lblCurrentType;

        /// <summary>
        /// In design mode the method returns before account and accountRepository are assigned, so
        /// runtime-only code must not run in the designer.
        /// </summary>
        public OptionsChangeAccountType()
        {
            InitializeComponent();
            if (System.Design.Mode)
                return;

            account = Global.Account;
            accountRepository = Global.AccountRepository;
            currentSecurityType = account.SecurityType;
            lblCurrentType.Text = GetSecurityTypeText(currentSecurityType);
            // Checking a button here raises SecurityType_CheckedChanged. Any other type leaves
            // every button unchecked, and GetSelectedSecurityType then reports Ultrasafe.
            switch (currentSecurityType)
            {
                case SecurityType.Ultrasafe:
                    rbPassphrase.Checked = true;
                    break;
                case SecurityType.Regular:
                    rbStandard.Checked = true;
                    break;
                case SecurityType.UltrasafeMax:
                    rbMixed.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Returns Ultrasafe when neither Regular nor UltrasafeMax is checked, including when no button
        /// is checked at all.
        /// </summary>
        private SecurityType GetSelectedSecurityType()
        {
            if (rbStandard.Checked)
                return SecurityType.Regular;
            if (rbMixed.Checked)
                return SecurityType.UltrasafeMax;
            return SecurityType.Ultrasafe;
        }

        /// <summary>
        /// Uses the radio buttons' own captions, so lblCurrentType matches their wording. Any
        /// unlisted type gives an empty string.
        /// </summary>
        private string GetSecurityTypeText(SecurityType c)
        {
            switch (c)
            {
                case SecurityType.Ultrasafe:
                    return rbPassphrase.Text;
                case SecurityType.Regular:
                    return rbStandard.Text;
                case SecurityType.UltrasafeMax:
                    return rbMixed.Text;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// tlpMain stays disabled until the backup check finishes. On the SSO path it is never
        /// re-enabled.
        /// </summary>
        private void OptionsChangeAccountType_Load(object c, EventArgs e)
        {
            tlpMain.Enabled = false;

            // User account is sso account

            if (Global.Account.Credentials.IsBySso)
            {
                tlpWarning.Visible = true;
                lblWarning.Text = Resources.FrmChangeAccountType_DisabledBecauseSsoAccount;
                SetControlsEnabled(false);
                return;
            }

            WaitBox waitBox = WaitBox.ShowBox(Resources.OptionsChangeAccountType_OptionsChangeAccountType_Load_Please_wait_Msg, this, Array.Empty<Control>());
            
            // The continuation runs on the UI thread through FromCurrentSynchronizationContext,
            // which lets it touch controls and dispose the wait box.
            Task.Factory.StartNew(() => account.BackupServer.HasBackedUpFiles(CancellationToken.None)).ContinueWith(delegate(Task<bool> t)
            {
                waitBox.Dispose();
                bool flag;
                // A failed check is treated like "has backed-up files", so the controls stay
                // locked and the error is shown.
                if (t.Exception != null)
                {
                    ShowError(t.Exception.AllMessages());
                    flag = true;
                }
                else
                    flag = t.Result;

                tlpWarning.Visible = flag;
                tlpMain.Enabled = true;
                SetControlsEnabled(!flag);
                // Restores the state of the passphrase fields for the current selection, because
                // SetControlsEnabled(true) has just enabled all of them.
                if (!flag)
                {
                    bool isMixed = rbMixed.Checked;
                    txtPassphrase.Enabled = isMixed;
                    txtConfirmPassphrase.Enabled = isMixed;
                    lblPassphrase.Enabled = isMixed;
                    lblConfirmPassphrase.Enabled = isMixed;
                    btnApplyChanges.Enabled = currentSecurityType != GetSelectedSecurityType();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Fires for both the button that is unchecked and the one that is checked. The apply
        /// button is re-evaluated only for the newly checked one. For example, with the current
        /// type Regular, choosing Mixed enables it and returning to Standard disables it again.
        /// </summary>
        private void SecurityType_CheckedChanged(object c, EventArgs e)
        {
            RadioButton radioButton = c as RadioButton;
            if (radioButton == null)
                return;

            bool isOnNow = radioButton.Checked;

            if (radioButton == rbMixed)
            {
                txtPassphrase.Enabled = isOnNow;
                txtConfirmPassphrase.Enabled = isOnNow;
                lblPassphrase.Enabled = isOnNow;
                lblConfirmPassphrase.Enabled = isOnNow;
                
                // Leaving Mixed clears both passphrase boxes, so the other types are applied with
                // an empty passphrase.
                if (!isOnNow)
                {
                    txtPassphrase.Text = string.Empty;
                    txtConfirmPassphrase.Text = string.Empty;
                }
            }

            if (isOnNow)
                btnApplyChanges.Enabled = currentSecurityType != GetSelectedSecurityType();
        }

        /// <summary>
        /// Touches only the direct children of tlpMain, so the labels inside the nested
        /// tlpCurrentType follow its Enabled state as a whole.
        /// </summary>
        private void SetControlsEnabled(bool c)
        {
            foreach (object obj in tlpMain.Controls)
            {
                Control control = obj as Control;
                if (control != null) 
                    control.Enabled = c;
            }
        }

        /// <summary>
        /// Errors use the Hand icon and information uses the Asterisk icon. Both go through ElriVia
        /// with only an OK button.
        /// </summary>
        private void ShowError(string c)
        {
            ElriVia.Show(this, c, ElriViaButtons.OK, MessageBoxIcon.Hand);
        }

        private void ShowInfo(string c)
        {
            ElriVia.Show(this, c, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
        }

        public string Caption
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The apply handler checks the passphrase only for UltrasafeMax: it must be non-blank and
        /// match the confirmation. If ChangeAccountType fails, nothing is saved. If Save throws
        /// afterwards, the error is shown and currentSecurityType keeps its old value.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsChangeAccountType));
            this.lblCaption = new Label();
            this.tlpMain = new TableLayoutPanel();
            this.txtConfirmPassphrase = new TextBox();
            this.lblConfirmPassphrase = new Label();
            this.txtPassphrase = new TextBox();
            this.lblPassphrase = new Label();
            this.lblMixedDescription = new Label();
            this.rbMixed = new RadioButton();
            this.lblStandardDescription = new Label();
            this.rbStandard = new RadioButton();
            this.rbPassphrase = new RadioButton();
            this.btnApplyChanges = new ColorButton();
            this.tlpCurrentType = new TableLayoutPanel();
            this.lblCurrentTypeCaption = new Label();
            this.lblCurrentType = new Label();
            this.pnlSeparator = new Panel();
            this.tlpWarning = new TableLayoutPanel();
            this.lblWarning = new Label();
            this.tlpMain.SuspendLayout();
            this.tlpCurrentType.SuspendLayout();
            this.tlpWarning.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.lblCaption, "crv");
            this.lblCaption.Name = "crv";
            resources.ApplyResources(this.tlpMain, "crw");
            this.tlpMain.Controls.Add(this.txtConfirmPassphrase, 0, 9);
            this.tlpMain.Controls.Add(this.lblConfirmPassphrase, 0, 8);
            this.tlpMain.Controls.Add(this.txtPassphrase, 0, 7);
            this.tlpMain.Controls.Add(this.lblPassphrase, 0, 6);
            this.tlpMain.Controls.Add(this.lblMixedDescription, 0, 5);
            this.tlpMain.Controls.Add(this.rbMixed, 0, 4);
            this.tlpMain.Controls.Add(this.lblStandardDescription, 0, 3);
            this.tlpMain.Controls.Add(this.rbStandard, 0, 2);
            this.tlpMain.Controls.Add(this.rbPassphrase, 0, 1);
            this.tlpMain.Controls.Add(this.btnApplyChanges, 0, 11);
            this.tlpMain.Controls.Add(this.tlpCurrentType, 0, 0);
            this.tlpMain.Name = "crw";
            resources.ApplyResources(this.txtConfirmPassphrase, "crx");
            this.txtConfirmPassphrase.Name = "crx";
            this.txtConfirmPassphrase.UseSystemPasswordChar = true;
            resources.ApplyResources(this.lblConfirmPassphrase, "cry");
            this.lblConfirmPassphrase.Name = "cry";
            resources.ApplyResources(this.txtPassphrase, "crz");
            this.txtPassphrase.Name = "crz";
            this.txtPassphrase.UseSystemPasswordChar = true;
            resources.ApplyResources(this.lblPassphrase, "csa");
            this.lblPassphrase.Name = "csa";
            resources.ApplyResources(this.lblMixedDescription, "csb");
            this.lblMixedDescription.Name = "csb";
            resources.ApplyResources(this.rbMixed, "csc");
            this.rbMixed.Name = "csc";
            this.rbMixed.UseVisualStyleBackColor = true;
            this.rbMixed.CheckedChanged += SecurityType_CheckedChanged;
            resources.ApplyResources(this.lblStandardDescription, "csd");
            this.lblStandardDescription.Name = "csd";
            resources.ApplyResources(this.rbStandard, "cse");
            this.rbStandard.Name = "cse";
            this.rbStandard.UseVisualStyleBackColor = true;
            this.rbStandard.CheckedChanged += SecurityType_CheckedChanged;
            resources.ApplyResources(this.rbPassphrase, "csf");
            this.rbPassphrase.Name = "csf";
            this.rbPassphrase.UseVisualStyleBackColor = true;
            this.rbPassphrase.CheckedChanged += SecurityType_CheckedChanged;
            resources.ApplyResources(this.btnApplyChanges, "btnApplyChanges");
            this.btnApplyChanges.Name = "btnApplyChanges";
            this.btnApplyChanges.UseVisualStyleBackColor = true;
            this.btnApplyChanges.Click += (object c, EventArgs e) =>
            {
                var securityType = GetSelectedSecurityType();
                var password = txtPassphrase.Text;
                var confirmedPassword = txtConfirmPassphrase.Text;

                if (securityType == SecurityType.UltrasafeMax)
                {
                    if (string.IsNullOrWhiteSpace(password))
                    {
                        ShowInfo(Resources.OptionsChangeAccountType_btnApplyChanges_Click_Please_enter_passphrase_Msg);
                        return;
                    }

                    if (confirmedPassword != password)
                    {
                        ShowInfo(Resources.OptionsChangeAccountType_btnApplyChanges_Click_Confirm_passphrase_mismatch_Msg);
                        return;
                    }
                }

                var waitBox =
                    WaitBox.ShowBox(
                        Resources.OptionsChangeAccountType_btnApplyChanges_Click_Please_wait_Msg, this);
                Task.Factory.StartNew(() => account.ChangeAccountType(securityType, password)).ContinueWith(delegate(Task t)
                {
                    waitBox.Dispose();
                    if (t.Exception != null)
                        ShowError(t.Exception.AllMessages());
                    else
                    {
                        try
                        {
                            accountRepository.Save(account);
                            this.currentSecurityType = securityType;
                            btnApplyChanges.Enabled = false;
                            lblCurrentType.Text = GetSecurityTypeText(securityType);
                            ShowInfo(string.Format(Resources.
                                OptionsChangeAccountType_btnApplyChanges_Click_Account_type_successfully_changed_to_FormatMsg, lblCurrentType.Text));
                        }
                        catch (Exception ex)
                        {
                            ShowError(ex.Message);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            };
            resources.ApplyResources(this.tlpCurrentType, "csj");
            this.tlpCurrentType.Controls.Add(this.lblCurrentTypeCaption, 0, 0);
            this.tlpCurrentType.Controls.Add(this.lblCurrentType, 1, 0);
            this.tlpCurrentType.Name = "csj";
            resources.ApplyResources(this.lblCurrentTypeCaption, "csk");
            this.lblCurrentTypeCaption.Name = "csk";
            resources.ApplyResources(this.lblCurrentType, "csl");
            this.lblCurrentType.Name = "csl";
            this.pnlSeparator.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.pnlSeparator, "csg");
            this.pnlSeparator.Name = "csg";
            resources.ApplyResources(this.tlpWarning, "csh");
            this.tlpWarning.Controls.Add(this.lblWarning, 0, 0);
            this.tlpWarning.Name = "csh";
            resources.ApplyResources(this.lblWarning, "csi");
            this.lblWarning.ForeColor = System.Drawing.Color.DarkRed;
            this.lblWarning.Name = "csi";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tlpMain);
            this.Controls.Add(this.tlpWarning);
            this.Controls.Add(this.pnlSeparator);
            this.Controls.Add(this.lblCaption);
            this.Name = "OptionsChangeAccountType";
            this.Load += this.OptionsChangeAccountType_Load;
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpCurrentType.ResumeLayout(false);
            this.tlpCurrentType.PerformLayout();
            this.tlpWarning.ResumeLayout(false);
            this.tlpWarning.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
