namespace DorbeVex.Client.Library.UI.UserControls
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using DorbeVex.Client.Library.MVP.Views.Core;
    using DorbeVex.Client.Library.MVP;
    using System.Windows;
    using DorbeVex.Client.Library.UI.Controls;

    public class OptionsEmailReport : ViewUserControl<IEmailReportPresenter>, IEmailReportView
    {
        private ErrorProvider errorProvider;
        private Label lblAccount;
        private Label lblEmailReport;
        private Panel panel1;
        private TextBox txtEmailAddress;
        protected PictureCheckBox chkSendEmailReport;
        protected Label lblEmails;
        private BindingSource bindingSource;
        private System.ComponentModel.IContainer components;

        public OptionsEmailReport()
        {
            this.InitializeComponent();
        }

        protected override void OnPresenterConnected(IEmailReportPresenter presenter)
        {
            this.bindingSource.DataSource = presenter;
            this.errorProvider = new ErrorProvider(this)
            {
                DataSource = this.bindingSource,
                BlinkStyle = ErrorBlinkStyle.NeverBlink,
            };
        }

        protected override void OnPresenterDisconnected(IEmailReportPresenter presenter)
        {
            this.bindingSource.DataSource = null;
            this.errorProvider.DataSource = null;
        }

        private void txtEmailAddressEnter(object sender, EventArgs e)
        {
            this.Presenter.OnEmailTextBoxEntered();
        }

        private void txtEmailAddressLeave(object sender, EventArgs e)
        {
            this.Presenter.OnEmailTextBoxLeave();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblAccount = new System.Windows.Forms.Label();
            this.lblEmailReport = new System.Windows.Forms.Label();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtEmailAddress = new System.Windows.Forms.TextBox();
            this.lblEmails = new System.Windows.Forms.Label();
            this.chkSendEmailReport = new DorbeVex.Client.Library.UI.Controls.PictureCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // lblAccount
            // 
            this.lblAccount.BackColor = System.Drawing.Color.Transparent;
            this.lblAccount.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblAccount.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblAccount.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblAccount.Location = new System.Drawing.Point(0, 0);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(567, 30);
            this.lblAccount.TabIndex = 0;
            this.lblAccount.Text = "Backup Reporting";
            this.lblAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblEmailReport
            // 
            this.lblEmailReport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEmailReport.BackColor = System.Drawing.Color.Transparent;
            this.lblEmailReport.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "EmailReportsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblEmailReport.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblEmailReport.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblEmailReport.Location = new System.Drawing.Point(21, 46);
            this.lblEmailReport.Margin = new System.Windows.Forms.Padding(21, 16, 7, 0);
            this.lblEmailReport.Name = "lblEmailReport";
            this.lblEmailReport.Size = new System.Drawing.Size(536, 82);
            this.lblEmailReport.TabIndex = 1;
            this.lblEmailReport.Text = "Backup Reporting allows you to set up emails that give you a summary of your back" +
    "up every time we finish a backup for you..";
            this.lblEmailReport.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(DorbeVex.Client.Library.MVP.IEmailReportPresenter);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Gray;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(567, 1);
            this.panel1.TabIndex = 20;
            // 
            // txtEmailAddress
            // 
            this.txtEmailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEmailAddress.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "EmailReportsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtEmailAddress.DataBindings.Add(new System.Windows.Forms.Binding("CueText", this.bindingSource, "EmailAddressesCueText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.txtEmailAddress.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "EmailAddresses", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtEmailAddress.ForeColor = System.Drawing.Color.Gray;
            this.txtEmailAddress.Location = new System.Drawing.Point(39, 181);
            this.txtEmailAddress.Name = "txtEmailAddress";
            this.txtEmailAddress.Size = new System.Drawing.Size(488, 21);
            this.txtEmailAddress.TabIndex = 13;
            this.txtEmailAddress.Enter += new System.EventHandler(this.txtEmailAddressEnter);
            this.txtEmailAddress.Leave += new System.EventHandler(this.txtEmailAddressLeave);
            // 
            // lblEmails
            // 
            this.lblEmails.AutoSize = true;
            this.lblEmails.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.bindingSource, "EmailReportsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.lblEmails.ForeColor = System.Drawing.Color.Black;
            this.lblEmails.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblEmails.Location = new System.Drawing.Point(39, 165);
            this.lblEmails.Name = "lblEmails";
            this.lblEmails.Size = new System.Drawing.Size(292, 13);
            this.lblEmails.TabIndex = 12;
            this.lblEmails.Text = "Comma separated emails";
            // 
            // chkSendEmailReport
            // 
            this.chkSendEmailReport.AutoSize = true;
            this.chkSendEmailReport.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.bindingSource, "EmailReportsEnabled", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkSendEmailReport.ForeColor = System.Drawing.Color.Black;
            this.chkSendEmailReport.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkSendEmailReport.Location = new System.Drawing.Point(24, 142);
            this.chkSendEmailReport.Name = "chkSendEmailReport";
            this.chkSendEmailReport.Size = new System.Drawing.Size(218, 17);
            this.chkSendEmailReport.TabIndex = 4;
            this.chkSendEmailReport.Text = "Enable email backup reporting.";
            this.chkSendEmailReport.ToolTip = null;
            // 
            // OptionsEmailReport
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.txtEmailAddress);
            this.Controls.Add(this.chkSendEmailReport);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblEmails);
            this.Controls.Add(this.lblEmailReport);
            this.Controls.Add(this.lblAccount);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Name = "OptionsEmailReport";
            this.Size = new System.Drawing.Size(567, 245);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
