/*
 * Shows and saves the account's cache level (Intelligent, Always or Never) and the two size
 * thresholds in MB. The constructor reads Global.Account into the radio buttons and spinners.
 * ValidateOption checks the thresholds each time either spinner changes. EndEdit writes the
 * choices back to the same account object and saves it through the repository. It then asks the
 * agent service to clean the cache when the level has moved away from Always. BeginEdit and
 * CancelEdit keep no snapshot, so EndEdit is the only point where the controls are read.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.ObraLio.Contracts;
using CacheLevel = VALSAFEN.Client.Core.AccountManagement.CacheLevel;

namespace DorbeVex.Client.Library.UI.UserControls.Options
{
    public class OptionsCaching : VALSAFENUserControl, IEditableObject, IOptionsPage
    {
        /// <summary>
        /// Created with NeverBlink and used only to flag nudFloorThreshold. ValidateOption sets and
        /// clears it together with lblThresholdError.
        /// </summary>
        private readonly ErrorProvider errorProvider;
        private Label lblCaption;
        private Label lblInfo;
        private RadioButton rbMinimal;
        private RadioButton rbNormal;
        private RadioButton rbDisabled;
        private Label lblMinimalDescription;
        private Label lblNormalDescription;
        private Label lblDisabledDescription;
        private Panel pnlSeparator;
        private Container components;
        private TableLayoutPanel tlpMain;
        private Label lblFloorUnit;
        private NumericUpDown nudFloorThreshold;
        private Label lblFloor;
        private NumericUpDown nudCeilingThreshold;
        private Label lblCeilingUnit;
        private Label lblThresholdHint;
        private Label lblCeiling;
        private TableLayoutPanel tlpThresholds;
        private Label lblThresholdError;
        /// <summary>
        /// Built from DB.Config() when the field is initialised, so each instance of this page
        /// saves through its own repository.
        /// </summary>
        private readonly IAccountRepository accountRepository = new AccountRepository(DB.Config());

        public OptionsCaching()
        {
            InitializeComponent();
            errorProvider = new ErrorProvider(this) { BlinkStyle = ErrorBlinkStyle.NeverBlink };

            // Subscribed before LoadCacheLevel so that a saved Never level also enables the
            // threshold panel on load.
            rbDisabled.CheckedChanged += new EventHandler(RbDisabled_CheckedChanged);
            // Puts ApplicationSettings.ApplicationName into the designer text of rbDisabled in
            // place of the token returned by o.gm.
            rbDisabled.Text = rbDisabled.Text.Replace(o.gm(730810749), ApplicationSettings.ApplicationName);
            LoadCacheLevel(Global.Account);
            Update();

            // The range has to be set before Value. NumericUpDown throws
            // ArgumentOutOfRangeException when Value falls outside Minimum..Maximum, so the stored
            // thresholds must lie between 1 and Account.IntlCacheThresholdMax.
            nudFloorThreshold.Minimum = decimal.One;
            nudFloorThreshold.Maximum = new decimal(Account.IntlCacheThresholdMax);
            nudCeilingThreshold.Minimum = decimal.One;
            nudCeilingThreshold.Maximum = new decimal(Account.IntlCacheThresholdMax);
            nudFloorThreshold.Value = Global.Account.IntlCacheFloorThresholdInMb; 
            nudCeilingThreshold.Value = Global.Account.IntlCacheCeilingThresholdInMb; 
            // Both handlers are attached only after the stored values are loaded, so loading does
            // not run validation. After that, every change to either spinner re-checks floor
            // against ceiling.
            nudFloorThreshold.ValueChanged += delegate(object c, EventArgs e) { ValidateOption(); };
            nudCeilingThreshold.ValueChanged += delegate(object c, EventArgs e) { ValidateOption(); };
        }

        public string Caption
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        /// <summary>
        /// The threshold row is enabled only while rbDisabled is checked and is greyed out for the
        /// other two levels.
        /// </summary>
        private void RbDisabled_CheckedChanged(object c, EventArgs e)
        {
            tlpThresholds.Enabled = rbDisabled.Checked;
        }

        private void LoadCacheLevel(Account c)
        {
            CacheLevel cacheLevel = c.CacheLevel;
            // Any level other than Always or Intelligent is shown as Never (rbDisabled).
            if (cacheLevel != CacheLevel.Always)
            {
                if (cacheLevel != CacheLevel.Intelligent)
                {
                    rbDisabled.Checked = true;
                    return;
                }
                rbMinimal.Checked = true;
                return;
            }
            rbNormal.Checked = true;
        }

        /// <summary>
        /// Nothing is captured here, and the controls are read back only in EndEdit.
        /// </summary>
        public void BeginEdit()
        {
        }

        public void CancelEdit()
        {
        }

        /// <summary>
        /// Maps the checked button to a level. The buttons share tlpMain, so at most one branch
        /// applies. If none is checked, the level stays as it was, while both thresholds are still
        /// copied and the account is still saved.
        /// </summary>
        public void EndEdit()
        {
            // The level from before the edit is kept so the method can tell afterwards whether it
            // changed.
            CacheLevel cacheLevel = Global.Account.CacheLevel;
            if (rbMinimal.Checked)
                Global.Account.CacheLevel = CacheLevel.Intelligent;

            if (rbNormal.Checked)
                Global.Account.CacheLevel = CacheLevel.Always;

            if (rbDisabled.Checked)
                Global.Account.CacheLevel = CacheLevel.Never;

            // The spinners keep the default of zero decimal places, so their values are whole
            // numbers before the conversion to long.
            Global.Account.IntlCacheFloorThresholdInMb = Convert.ToInt64(nudFloorThreshold.Value);
            Global.Account.IntlCacheCeilingThresholdInMb = Convert.ToInt64(nudCeilingThreshold.Value);
            accountRepository.Save(Global.Account);

            // Cleanup runs only when the level changes to something other than Always. The account
            // is saved first, so the new level persists even if the service cannot be reached.
            if (cacheLevel != Global.Account.CacheLevel && Global.Account.CacheLevel != CacheLevel.Always)
                CleanupCache();
        }

        /// <summary>
        /// Sends the account credentials and the current Windows user name to the agent service.
        /// The WindowsIdentity is disposed as soon as its name has been read.
        /// </summary>
        private void CleanupCache()
        {
            CleanupCacheRequest cleanupCacheRequest = new CleanupCacheRequest
            {
                Credo = Global.Account.Credentials
            };
            using (WindowsIdentity current = WindowsIdentity.GetCurrent())
                cleanupCacheRequest.WindowsUser = current.Name;

            // Only AgentOfflineException is caught and shown as a warning. Any other exception
            // goes on up to the caller of EndEdit.
            try { AgentServiceClient.Instance.CleanupCache(cleanupCacheRequest); }
            catch (AgentOfflineException) 
            {
                MessageBox.Show(Resources.CacheWillBeCleanedOnBackup, 
                    Resources.CannotConnectToWinService, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Returns the error text when the floor is above the ceiling, and null otherwise. For
        /// example, floor 6000 and ceiling 5120 gives 6000 &gt; 5120, which shows the label and the
        /// provider error. Equal values pass.
        /// </summary>
        public string ValidateOption()
        {
            if(nudFloorThreshold.Value > nudCeilingThreshold.Value)
            {
                lblThresholdError.Visible = true;
                errorProvider.SetError(nudFloorThreshold, Resources.Options_IntlCache_Minimal_threshold_for_Intellicahce_should_not_exceed_maximum_threshold);
                return Resources.Options_IntlCache_Minimal_threshold_for_Intellicahce_should_not_exceed_maximum_threshold;
            }

            errorProvider.SetError(nudFloorThreshold, null);
            lblThresholdError.Visible = false;
            return null;
        }

        /// <summary>
        /// The 99999 maximums set here are replaced in the constructor by
        /// Account.IntlCacheThresholdMax. The default Value of 1 and 5120 is overwritten there by
        /// the account's stored thresholds.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DorbeVex.Client.Library.UI.UserControls.Options.OptionsCaching));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.tlpThresholds = new System.Windows.Forms.TableLayoutPanel();
            this.lblThresholdError = new System.Windows.Forms.Label();
            this.lblFloor = new System.Windows.Forms.Label();
            this.nudFloorThreshold = new System.Windows.Forms.NumericUpDown();
            this.lblFloorUnit = new System.Windows.Forms.Label();
            this.lblCeiling = new System.Windows.Forms.Label();
            this.nudCeilingThreshold = new System.Windows.Forms.NumericUpDown();
            this.lblCeilingUnit = new System.Windows.Forms.Label();
            this.lblThresholdHint = new System.Windows.Forms.Label();
            this.rbDisabled = new System.Windows.Forms.RadioButton();
            this.lblNormalDescription = new System.Windows.Forms.Label();
            this.rbMinimal = new System.Windows.Forms.RadioButton();
            this.lblMinimalDescription = new System.Windows.Forms.Label();
            this.rbNormal = new System.Windows.Forms.RadioButton();
            this.lblDisabledDescription = new System.Windows.Forms.Label();
            this.pnlSeparator = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.tlpMain.SuspendLayout();
            this.tlpThresholds.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudFloorThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCeilingThreshold)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            resources.ApplyResources(this.tlpMain, "cra");
            this.tlpMain.Controls.Add(this.tlpThresholds, 1, 6);
            this.tlpMain.Controls.Add(this.rbDisabled, 0, 4);
            this.tlpMain.Controls.Add(this.lblNormalDescription, 1, 3);
            this.tlpMain.Controls.Add(this.rbMinimal, 0, 0);
            this.tlpMain.Controls.Add(this.lblMinimalDescription, 1, 1);
            this.tlpMain.Controls.Add(this.rbNormal, 0, 2);
            this.tlpMain.Controls.Add(this.lblDisabledDescription, 1, 5);
            this.tlpMain.Name = "cra";
            // 
            // tlpThresholds
            // 
            resources.ApplyResources(this.tlpThresholds, "cri");
            this.tlpThresholds.Controls.Add(this.lblThresholdError, 2, 0);
            this.tlpThresholds.Controls.Add(this.lblFloor, 0, 0);
            this.tlpThresholds.Controls.Add(this.nudFloorThreshold, 1, 0);
            this.tlpThresholds.Controls.Add(this.lblFloorUnit, 3, 0);
            this.tlpThresholds.Controls.Add(this.lblCeiling, 5, 0);
            this.tlpThresholds.Controls.Add(this.nudCeilingThreshold, 6, 0);
            this.tlpThresholds.Controls.Add(this.lblCeilingUnit, 7, 0);
            this.tlpThresholds.Controls.Add(this.lblThresholdHint, 0, 1);
            this.tlpThresholds.Name = "cri";
            // 
            // lblThresholdError
            // 
            resources.ApplyResources(this.lblThresholdError, "crj");
            this.lblThresholdError.Name = "crj";
            // 
            // lblFloor
            // 
            resources.ApplyResources(this.lblFloor, "crd");
            this.lblFloor.Name = "crd";
            // 
            // nudFloorThreshold
            // 
            resources.ApplyResources(this.nudFloorThreshold, "crc");
            this.nudFloorThreshold.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.nudFloorThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudFloorThreshold.Name = "crc";
            this.nudFloorThreshold.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblFloorUnit
            // 
            resources.ApplyResources(this.lblFloorUnit, "crb");
            this.lblFloorUnit.Name = "crb";
            // 
            // lblCeiling
            // 
            resources.ApplyResources(this.lblCeiling, "crh");
            this.lblCeiling.Name = "crh";
            // 
            // nudCeilingThreshold
            // 
            resources.ApplyResources(this.nudCeilingThreshold, "cre");
            this.nudCeilingThreshold.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.nudCeilingThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudCeilingThreshold.Name = "cre";
            this.nudCeilingThreshold.Value = new decimal(new int[] {
            5120,
            0,
            0,
            0});
            // 
            // lblCeilingUnit
            // 
            resources.ApplyResources(this.lblCeilingUnit, "crf");
            this.lblCeilingUnit.Name = "crf";
            // 
            // lblThresholdHint
            // 
            resources.ApplyResources(this.lblThresholdHint, "crg");
            this.tlpThresholds.SetColumnSpan(this.lblThresholdHint, 8);
            this.lblThresholdHint.Name = "crg";
            // 
            // rbDisabled
            // 
            resources.ApplyResources(this.rbDisabled, "cqu");
            this.rbDisabled.BackColor = System.Drawing.Color.White;
            this.tlpMain.SetColumnSpan(this.rbDisabled, 2);
            this.rbDisabled.Name = "cqu";
            this.rbDisabled.UseVisualStyleBackColor = false;
            // 
            // lblNormalDescription
            // 
            resources.ApplyResources(this.lblNormalDescription, "cqw");
            this.lblNormalDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblNormalDescription.Name = "cqw";
            // 
            // rbMinimal
            // 
            resources.ApplyResources(this.rbMinimal, "cqs");
            this.rbMinimal.BackColor = System.Drawing.Color.White;
            this.tlpMain.SetColumnSpan(this.rbMinimal, 2);
            this.rbMinimal.Name = "cqs";
            this.rbMinimal.UseVisualStyleBackColor = false;
            // 
            // lblMinimalDescription
            // 
            resources.ApplyResources(this.lblMinimalDescription, "cqv");
            this.lblMinimalDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblMinimalDescription.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMinimalDescription.ForeColor = System.Drawing.Color.Black;
            this.lblMinimalDescription.Name = "cqv";
            // 
            // rbNormal
            // 
            resources.ApplyResources(this.rbNormal, "cqt");
            this.rbNormal.BackColor = System.Drawing.Color.White;
            this.tlpMain.SetColumnSpan(this.rbNormal, 2);
            this.rbNormal.Name = "cqt";
            this.rbNormal.UseVisualStyleBackColor = false;
            // 
            // lblDisabledDescription
            // 
            resources.ApplyResources(this.lblDisabledDescription, "cqx");
            this.lblDisabledDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDisabledDescription.Name = "cqx";
            // 
            // pnlSeparator
            // 
            this.pnlSeparator.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.pnlSeparator, "cqy");
            this.pnlSeparator.Name = "cqy";
            // 
            // lblInfo
            // 
            resources.ApplyResources(this.lblInfo, "cqr");
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Name = "cqr";
            // 
            // lblCaption
            // 
            resources.ApplyResources(this.lblCaption, "cqq");
            this.lblCaption.BackColor = System.Drawing.Color.Transparent;
            this.lblCaption.ForeColor = System.Drawing.Color.Black;
            this.lblCaption.Name = "cqq";
            // 
            // OptionsCaching
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tlpMain);
            this.Controls.Add(this.pnlSeparator);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblCaption);
            this.Name = "OptionsCaching";
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpThresholds.ResumeLayout(false);
            this.tlpThresholds.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudFloorThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCeilingThreshold)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

    }
}
