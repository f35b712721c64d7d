using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.UserControls.Options;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The options window: the pages of UI/UserControls/Options, one at a time, picked from the
    /// list on the left. OK first asks each page that checks its values (ValidateOption, the
    /// presenters' IsValid) and stays on the first page that refuses, showing why; then it commits
    /// every page that edits (IEditableObject.EndEdit) and saves the filter-list and e-mail report
    /// presenters. Cancel undoes the edits (CancelEdit); the account-type and password pages apply
    /// their own changes.
    /// LanguageChanged tells the caller to rebuild its window in the new language.
    /// </summary>
    public class FrmOptions : VALSAFENForm
    {
        private readonly List<Control> pages = new List<Control>();
        private readonly List<Func<string>> validators = new List<Func<string>>();
        private readonly IOptionsFilterListsPresenter filterLists;
        private readonly IEmailReportPresenter emailReport;
        private readonly OptionsChangeLanguage optionsChangeLanguage;
        private ListBox lstPages;
        private Panel pnlPage;
        private Button btnOK;
        private Button btnCancel;

        public FrmOptions()
            : this(AgentServiceClient.Instance)
        {
        }

        public FrmOptions(IAgentServiceClient agentServiceClient)
        {
            this.InitializeComponent();
            this.Text = ApplicationSettings.ApplicationCaption;

            this.optionsChangeLanguage = new OptionsChangeLanguage();
            this.filterLists = new OptionsFilterListsPresenter(Global.Account.Settings);
            this.emailReport = new EmailReportPresenter(Global.Account);
            var folders = new OptionsFolders();
            var caching = new OptionsCaching();
            var scheduling = new OptionsScheduling(agentServiceClient);
            var throttling = new OptionsThrottling(agentServiceClient);
            this.AddPage(folders, folders.ValidateOption);
            this.AddPage(caching, caching.ValidateOption);
            this.AddPage(new OptionsFilterLists { Presenter = this.filterLists }, () => this.filterLists.IsValid ? null : this.filterLists.Error);
            this.AddPage(scheduling, scheduling.ValidateOption);
            this.AddPage(throttling, throttling.ValidateOption);
            this.AddPage(new OptionsSSL());
            this.AddPage(new OptionsEmailReport { Presenter = this.emailReport }, () => this.emailReport.IsValid ? null : this.emailReport[nameof(IEmailReportPresenter.EmailAddress)]);
            this.AddPage(new OptionsChangePassword { Presenter = new ChangePasswordPresenter(Global.Account) });
            this.AddPage(new OptionsChangeAccountType());
            this.AddPage(this.optionsChangeLanguage);

            foreach (Control page in this.pages)
            {
                IEditableObject editable = page as IEditableObject;
                if (editable != null)
                    editable.BeginEdit();
            }
            this.lstPages.SelectedIndex = 0;
        }

        public bool LanguageChanged
        {
            get { return this.optionsChangeLanguage.LanguageChanged; }
        }

        private void AddPage(Control page, Func<string> validate = null)
        {
            this.validators.Add(validate);
            IOptionsPage optionsPage = page as IOptionsPage;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            this.pnlPage.Controls.Add(page);
            this.pages.Add(page);
            this.lstPages.Items.Add(optionsPage != null ? optionsPage.Caption : page.Text);
        }

        private void lstPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.pages.Count; i++)
                this.pages[i].Visible = i == this.lstPages.SelectedIndex;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.pages.Count; i++)
            {
                string error = this.validators[i] == null ? null : this.validators[i]();
                if (!string.IsNullOrEmpty(error))
                {
                    this.lstPages.SelectedIndex = i;
                    ElriVia.Show(this, error, ElriViaButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            foreach (Control page in this.pages)
            {
                IEditableObject editable = page as IEditableObject;
                if (editable != null)
                    editable.EndEdit();
            }
            this.filterLists.Save();
            this.emailReport.Save();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            foreach (Control page in this.pages)
            {
                IEditableObject editable = page as IEditableObject;
                if (editable != null)
                    editable.CancelEdit();
            }

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lstPages = new ListBox();
            this.pnlPage = new Panel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lstPages
            // 
            this.lstPages.Location = new Point(12, 12);
            this.lstPages.Name = "lstPages";
            this.lstPages.Size = new Size(160, 420);
            this.lstPages.SelectedIndexChanged += new EventHandler(this.lstPages_SelectedIndexChanged);
            // 
            // pnlPage
            // 
            this.pnlPage.Location = new Point(180, 12);
            this.pnlPage.Name = "pnlPage";
            this.pnlPage.Size = new Size(500, 420);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(524, 442);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(605, 442);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // FrmOptions
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(692, 477);
            this.Controls.Add(this.lstPages);
            this.Controls.Add(this.pnlPage);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmOptions";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
