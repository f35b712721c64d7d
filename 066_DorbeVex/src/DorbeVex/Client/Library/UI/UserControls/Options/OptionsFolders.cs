/*
 * Options page that lets the user pick four folders (local backup, recovery, temp and cache) with
 * folder browser dialogs, checks them and writes them to the account's user settings. The
 * constructor copies the stored paths into read-only text boxes through LoadSettings, so a path
 * changes only when a browse button's click handler replaces the text. ValidateOption flags paths
 * on a CD drive with an ErrorProvider and returns the messages. EndEdit copies the texts into the
 * settings, creates missing temp and cache directories and saves, while CancelEdit reloads the
 * stored values and drops the picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using IContainer = System.ComponentModel.IContainer;
using IO=System.IO.Path;

namespace DorbeVex.Client.Library.UI.UserControls.Options
{
    /// <summary>
    /// Implements IEditableObject so a caller can commit with EndEdit or revert with CancelEdit;
    /// BeginEdit does nothing because the text boxes themselves hold the pending edit.
    /// </summary>
    public class OptionsFolders: VALSAFENUserControl, IEditableObject, IOptionsPage
    {
        /// <summary>
        /// Read at construction and written in EndEdit; stays null in design mode because the
        /// constructor returns before assigning it.
        /// </summary>
        private readonly IUserSettings settings;
        /// <summary>
        /// Holds the per-box error icons that ValidateOption sets; it is created only at runtime,
        /// and NeverBlink keeps the icon from flashing.
        /// </summary>
        private readonly ErrorProvider errorProvider;

        private IContainer components = null;
        private Panel panel1;
        private Label labelCaption;
        private ColorButton buttonRecovery;
        private Label labelRecovery;
        private ColorButton buttonTemp;
        private Label labelTemp;
        private ColorButton buttonLocalBackup;
        private Label labelLocalBackup;
        private ColorButton buttonCache;
        private Label labelCache;
        private TextBox textBoxLocalBackup;
        private TextBox textBoxCache;
        private TextBox textBoxTemp;
        private TextBox textBoxRecovery;
        private Panel panelLocalBackup;
        private Panel panelRecovery;
        private Panel panelTemp;
        private Panel panelCache;

        public OptionsFolders()
        {
            this.InitializeComponent();

            // In the designer the constructor stops here, leaving settings and errorProvider null
            // and the boxes empty.
            if (System.Design.Mode)
                return;

            this.errorProvider = new ErrorProvider(this) { BlinkStyle = ErrorBlinkStyle.NeverBlink };
            this.settings = Global.Account.Settings;
            this.LoadSettings();
            // Focus starts on the first browse button, since the text boxes are read-only.
            this.buttonLocalBackup.Focus();
        }

        public string Caption
        {
            get { return this.labelCaption.Text; }
            set { this.labelCaption.Text = value; }
        }

        /// <summary>
        /// Copies the stored folder paths into the boxes; CancelEdit calls it again to throw away
        /// unsaved picks.
        /// </summary>
        private void LoadSettings()
        {
            this.textBoxLocalBackup.Text = this.settings.FolderLocalBackup;
            this.textBoxCache.Text = this.settings.FolderCache;
            this.textBoxRecovery.Text = this.settings.FolderRecovery;
            this.textBoxTemp.Text = this.settings.FolderTemp;
        }

        private void buttonLocalBackup_Click(object sender, EventArgs e)
        {
            var folderBrowser = new FolderBrowserDialog();
            try
            {
                // The dialog opens at the current path, and the box changes only when the user
                // confirms with OK.
                folderBrowser.SelectedPath = this.textBoxLocalBackup.Text;
                if (DialogResult.OK == folderBrowser.ShowDialog(this))
                    this.textBoxLocalBackup.Text = folderBrowser.SelectedPath;
            }
            finally
            {
                folderBrowser.Dispose();
            }
        }

        private void buttonRecovery_Click(object sender, EventArgs e)
        {
            var folderBrowser = new FolderBrowserDialog();
            try
            {
                folderBrowser.SelectedPath = this.textBoxRecovery.Text;
                if (DialogResult.OK == folderBrowser.ShowDialog(this))
                    this.textBoxRecovery.Text = folderBrowser.SelectedPath;
            }
            finally
            {
                folderBrowser.Dispose();
            }
        }

        private void buttonTemp_Click(object sender, EventArgs e)
        {
            var folderBrowser = new FolderBrowserDialog();
            try
            {
                folderBrowser.SelectedPath = this.textBoxTemp.Text;
                // A subfolder is appended only when the chosen folder differs from the current
                // text (ignoring case), so confirming the unchanged path adds no second level. For
                // example, OK on the existing temp path leaves it as is, while choosing D:\Work
                // gives D:\Work\ plus ApplicationName plus Temp.
                if (DialogResult.OK == folderBrowser.ShowDialog(this)
                    && !string.Equals(folderBrowser.SelectedPath, this.textBoxTemp.Text, StringComparison.OrdinalIgnoreCase))
                    this.textBoxTemp.Text = IO.Combine(folderBrowser.SelectedPath, ApplicationSettings.ApplicationName+"Temp");
            }
            finally
            {
                folderBrowser.Dispose();
            }
        }

        private void buttonCache_Click(object sender, EventArgs e)
        {
            var folderBrowser = new FolderBrowserDialog();
            try
            {
                folderBrowser.SelectedPath = this.textBoxCache.Text;
                // Same rule as the temp button, but the appended subfolder name ends in Cache.
                if (DialogResult.OK == folderBrowser.ShowDialog(this)
                    && !string.Equals(folderBrowser.SelectedPath, this.textBoxCache.Text, StringComparison.OrdinalIgnoreCase))
                    this.textBoxCache.Text = IO.Combine(folderBrowser.SelectedPath, ApplicationSettings.ApplicationName+"Cache");
            }
            finally
            {
                folderBrowser.Dispose();
            }
        }

        /// <summary>
        /// Returns an empty string when all four paths pass, otherwise the distinct messages joined
        /// by newlines; the shared CD-drive message appears once even when several boxes point to a
        /// CD drive.
        /// </summary>
        public string ValidateOption()
        {
            var errors = new List<string>();

            // Icons from the previous run are cleared first, so a corrected path no longer shows
            // an error.
            this.errorProvider.SetError(this.textBoxLocalBackup, string.Empty);
            this.errorProvider.SetError(this.textBoxRecovery, string.Empty);
            this.errorProvider.SetError(this.textBoxTemp, string.Empty);
            this.errorProvider.SetError(this.textBoxCache, string.Empty);

            if (PathUtils.IsCd(this.textBoxLocalBackup.Text))
            {
                this.errorProvider.SetError(this.textBoxLocalBackup, Resources.CdDrivesNotAllowed);
                if (!errors.Contains(Resources.CdDrivesNotAllowed))
                    errors.Add(Resources.CdDrivesNotAllowed);
            }

            if (PathUtils.IsCd(this.textBoxRecovery.Text))
            {
                this.errorProvider.SetError(this.textBoxRecovery, Resources.CdDrivesNotAllowed);
                if (!errors.Contains(Resources.CdDrivesNotAllowed))
                    errors.Add(Resources.CdDrivesNotAllowed);
            }

            if (PathUtils.IsCd(this.textBoxTemp.Text))
            {
                this.errorProvider.SetError(this.textBoxTemp, Resources.CdDrivesNotAllowed);
                if (!errors.Contains(Resources.CdDrivesNotAllowed))
                    errors.Add(Resources.CdDrivesNotAllowed);
            }

            if (PathUtils.IsCd(this.textBoxCache.Text))
            {
                this.errorProvider.SetError(this.textBoxCache, Resources.CdDrivesNotAllowed);
                if (!errors.Contains(Resources.CdDrivesNotAllowed))
                    errors.Add(Resources.CdDrivesNotAllowed);
            }

            return string.Join(Environment.NewLine, errors.ToArray());
        }

        public void BeginEdit()
        {
        }

        public void CancelEdit()
        {
            this.LoadSettings();
        }

        public void EndEdit()
        {
            this.settings.FolderLocalBackup = this.textBoxLocalBackup.Text;
            this.settings.FolderRecovery = this.textBoxRecovery.Text;
            this.settings.FolderTemp = this.textBoxTemp.Text;
            this.settings.FolderCache = this.textBoxCache.Text;

            // Only the temp and cache directories are created here; the backup and recovery paths
            // are stored as chosen. If CreateDirectory throws, Save below is not reached, although
            // the settings object already holds the new paths.
            if (!System.IO.Directory.Exists(this.settings.FolderTemp))
                System.IO.Directory.CreateDirectory(this.settings.FolderTemp);

            if (!System.IO.Directory.Exists(this.settings.FolderCache))
                System.IO.Directory.CreateDirectory(this.settings.FolderCache);

            this.settings.Save();

        }

        /// <summary>
        /// Disposes the designer components container when one exists, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the page: each of the four rows is a panel holding a label, a browse button and a
        /// read-only box, and ApplyResources loads sizes, positions and texts from the form's
        /// resources between the SuspendLayout and ResumeLayout calls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsFolders));
            this.panel1 = new Panel();
            this.labelCaption = new Label();
            this.labelRecovery = new Label();
            this.labelTemp = new Label();
            this.labelLocalBackup = new Label();
            this.labelCache = new Label();
            this.textBoxLocalBackup = new TextBox();
            this.textBoxCache = new TextBox();
            this.textBoxTemp = new TextBox();
            this.textBoxRecovery = new TextBox();
            this.panelLocalBackup = new Panel();
            this.buttonLocalBackup = new ColorButton();
            this.panelRecovery = new Panel();
            this.buttonRecovery = new ColorButton();
            this.panelTemp = new Panel();
            this.buttonTemp = new ColorButton();
            this.panelCache = new Panel();
            this.buttonCache = new ColorButton();
            this.panelLocalBackup.SuspendLayout();
            this.panelRecovery.SuspendLayout();
            this.panelTemp.SuspendLayout();
            this.panelCache.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Gray;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // labelCaption
            // 
            resources.ApplyResources(this.labelCaption, "labelCaption");
            this.labelCaption.Name = "labelCaption";
            // 
            // labelRecovery
            // 
            resources.ApplyResources(this.labelRecovery, "labelRecovery");
            this.labelRecovery.BackColor = Color.Transparent;
            this.labelRecovery.Name = "labelRecovery";
            // 
            // labelTemp
            // 
            resources.ApplyResources(this.labelTemp, "labelTemp");
            this.labelTemp.BackColor = Color.Transparent;
            this.labelTemp.Name = "labelTemp";
            // 
            // labelLocalBackup
            // 
            resources.ApplyResources(this.labelLocalBackup, "labelLocalBackup");
            this.labelLocalBackup.BackColor = Color.Transparent;
            this.labelLocalBackup.Name = "labelLocalBackup";
            // 
            // labelCache
            // 
            resources.ApplyResources(this.labelCache, "labelCache");
            this.labelCache.BackColor = Color.Transparent;
            this.labelCache.Name = "labelCache";
            // 
            // textBoxLocalBackup
            // 
            resources.ApplyResources(this.textBoxLocalBackup, "textBoxLocalBackup");
            this.textBoxLocalBackup.BackColor = Color.White;
            this.textBoxLocalBackup.Name = "textBoxLocalBackup";
            this.textBoxLocalBackup.ReadOnly = true;
            // 
            // textBoxCache
            // 
            resources.ApplyResources(this.textBoxCache, "textBoxCache");
            this.textBoxCache.BackColor = Color.White;
            this.textBoxCache.Name = "textBoxCache";
            this.textBoxCache.ReadOnly = true;
            // 
            // textBoxTemp
            // 
            resources.ApplyResources(this.textBoxTemp, "textBoxTemp");
            this.textBoxTemp.BackColor = Color.White;
            this.textBoxTemp.Name = "textBoxTemp";
            this.textBoxTemp.ReadOnly = true;
            // 
            // textBoxRecovery
            // 
            resources.ApplyResources(this.textBoxRecovery, "textBoxRecovery");
            this.textBoxRecovery.BackColor = Color.White;
            this.textBoxRecovery.Name = "textBoxRecovery";
            this.textBoxRecovery.ReadOnly = true;
            // 
            // panelLocalBackup
            // 
            this.panelLocalBackup.Controls.Add(this.labelLocalBackup);
            this.panelLocalBackup.Controls.Add(this.buttonLocalBackup);
            this.panelLocalBackup.Controls.Add(this.textBoxLocalBackup);
            resources.ApplyResources(this.panelLocalBackup, "panelLocalBackup");
            this.panelLocalBackup.Name = "panelLocalBackup";
            // 
            // buttonLocalBackup
            // 
            resources.ApplyResources(this.buttonLocalBackup, "buttonLocalBackup");
            this.buttonLocalBackup.AutoEllipsis = true;
            this.buttonLocalBackup.Name = "buttonLocalBackup";
            this.buttonLocalBackup.Click += new EventHandler(this.buttonLocalBackup_Click);
            // 
            // panelRecovery
            // 
            this.panelRecovery.Controls.Add(this.labelRecovery);
            this.panelRecovery.Controls.Add(this.buttonRecovery);
            this.panelRecovery.Controls.Add(this.textBoxRecovery);
            resources.ApplyResources(this.panelRecovery, "panelRecovery");
            this.panelRecovery.Name = "panelRecovery";
            // 
            // buttonRecovery
            // 
            resources.ApplyResources(this.buttonRecovery, "buttonRecovery");
            this.buttonRecovery.Name = "buttonRecovery";
            this.buttonRecovery.Click += new EventHandler(this.buttonRecovery_Click);
            // 
            // panelTemp
            // 
            this.panelTemp.Controls.Add(this.labelTemp);
            this.panelTemp.Controls.Add(this.buttonTemp);
            this.panelTemp.Controls.Add(this.textBoxTemp);
            resources.ApplyResources(this.panelTemp, "panelTemp");
            this.panelTemp.Name = "panelTemp";
            // 
            // buttonTemp
            // 
            resources.ApplyResources(this.buttonTemp, "buttonTemp");
            this.buttonTemp.Name = "buttonTemp";
            this.buttonTemp.Click += new EventHandler(this.buttonTemp_Click);
            // 
            // panelCache
            // 
            this.panelCache.Controls.Add(this.labelCache);
            this.panelCache.Controls.Add(this.buttonCache);
            this.panelCache.Controls.Add(this.textBoxCache);
            resources.ApplyResources(this.panelCache, "panelCache");
            this.panelCache.Name = "panelCache";
            // 
            // buttonCache
            // 
            resources.ApplyResources(this.buttonCache, "buttonCache");
            this.buttonCache.Name = "buttonCache";
            this.buttonCache.Click += new EventHandler(this.buttonCache_Click);
            // 
            // OptionsFolders
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.panelCache);
            this.Controls.Add(this.panelTemp);
            this.Controls.Add(this.panelRecovery);
            this.Controls.Add(this.panelLocalBackup);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelCaption);
            this.Name = "OptionsFolders";
            this.panelLocalBackup.ResumeLayout(false);
            this.panelLocalBackup.PerformLayout();
            this.panelRecovery.ResumeLayout(false);
            this.panelRecovery.PerformLayout();
            this.panelTemp.ResumeLayout(false);
            this.panelTemp.PerformLayout();
            this.panelCache.ResumeLayout(false);
            this.panelCache.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
