/*
 * Lets the user turn e-mail reports on and edit the report address, with every value read from and
 * written to the connected presenter through one binding source. Connecting the presenter makes
 * the bindings live and disconnecting clears them, and the address box forwards entering and
 * leaving focus to the presenter.
 */
namespace DorbeVex.Client.Library.UI.UserControls.Options
{
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using DorbeVex.Client.Library.UI.Controls;
  using DorbeVex.Client.Library.MVP;
  using DorbeVex.Client.Library.MVP.Views.Core;

  /// <summary>
  /// E-mail report page whose state lives in the presenter. The check box writes SendEmailReports,
  /// which enables the address box and its label. Description and TextColor are read-only
  /// bindings that never write back.
  /// </summary>
  public class OptionsEmailReport : ViewUserControl<IEmailReportPresenter>, IEmailReportView, IOptionsPage
  {
    private ErrorProvider synchronizerViewErrorProvider;
    private Label lblUserOptions;
    private Label lblDescription;
    private Panel panelSeparator;
    private TextBox textBoxEmails;
    /// <summary>
    /// Protected, like lblEmails, so a derived page can reach the check box and its label.
    /// </summary>
    protected PictureCheckBox chkSendEmailReport;
    protected Label lblEmails;
    private BindingSource synchronizerViewBindingSource;
    private IContainer components;

    public OptionsEmailReport()
    {
      this.InitializeComponent();
    }

    public string Caption {
      get { return this.lblUserOptions.Text; }
      set { this.lblUserOptions.Text = value; }
    }

    #region IProductView implementation

    protected override void OnPresenterConnected(IEmailReportPresenter presenter)
    {
      // The bindings declared against the interface type become live here; EmailAddress is written
      // back on each text change.
      this.synchronizerViewBindingSource.DataSource = presenter;
      // The error provider from InitializeComponent is replaced by one on the same source that
      // never blinks.
      this.synchronizerViewErrorProvider = new ErrorProvider(this) { DataSource = this.synchronizerViewBindingSource, BlinkStyle = ErrorBlinkStyle.NeverBlink };
    }
    #endregion



    #region Event handlers

    protected override void OnPresenterDisconnected(IEmailReportPresenter presenter)
    {
      // Nulling both sources detaches the controls from the old presenter.
      this.synchronizerViewBindingSource.DataSource = null;
      this.synchronizerViewErrorProvider.DataSource = null;
    }

    /// <summary>
    /// Focus changes go to the presenter. The box's text colour follows the TextColor
    /// binding, and gray is only its starting value.
    /// </summary>
    private void textBoxEmails_Enter(object sender, System.EventArgs e)
    {
      this.Presenter.OnEmailTextBoxEntered();
    }

    private void textBoxEmails_Leave(object sender, System.EventArgs e)
    {
      // Leaving is reported like entering, so the presenter sees both ends of each visit to the
      // box.
      this.Presenter.OnEmailTextBoxLeave();
    }

    #endregion

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsEmailReport));
      this.lblUserOptions = new Label();
      this.lblDescription = new Label();
      this.synchronizerViewBindingSource = new BindingSource(this.components);
      this.panelSeparator = new Panel();
      this.textBoxEmails = new TextBox();
      this.lblEmails = new Label();
      this.chkSendEmailReport = new PictureCheckBox();
      ((ISupportInitialize)this.synchronizerViewBindingSource).BeginInit();
      this.SuspendLayout();

      resources.ApplyResources(this.lblUserOptions, "lblUserOptions");
      this.lblUserOptions.BackColor = Color.Transparent;
      this.lblUserOptions.Name = "lblUserOptions";

      resources.ApplyResources(this.lblDescription, "lblDescription");
      this.lblDescription.BackColor = Color.Transparent;
      this.lblDescription.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "Description", true, DataSourceUpdateMode.Never));
      this.lblDescription.Name = "lblDescription";

      this.synchronizerViewBindingSource.DataSource = typeof(IEmailReportPresenter);

      this.panelSeparator.BackColor = Color.Gray;
      resources.ApplyResources(this.panelSeparator, "panelSeparator");
      this.panelSeparator.Name = "panelSeparator";

      resources.ApplyResources(this.textBoxEmails, "textBoxEmails");
      this.textBoxEmails.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "EmailAddress", true, DataSourceUpdateMode.OnPropertyChanged));
      this.textBoxEmails.DataBindings.Add(new Binding("Enabled", this.synchronizerViewBindingSource, "SendEmailReports", true, DataSourceUpdateMode.Never));
      this.textBoxEmails.DataBindings.Add(new Binding("ForeColor", this.synchronizerViewBindingSource, "TextColor", true, DataSourceUpdateMode.Never));
      this.textBoxEmails.ForeColor = Color.Gray;
      this.textBoxEmails.Name = "textBoxEmails";
      this.textBoxEmails.Enter += new System.EventHandler(this.textBoxEmails_Enter);
      this.textBoxEmails.Leave += new System.EventHandler(this.textBoxEmails_Leave);

      resources.ApplyResources(this.lblEmails, "lblEmails");
      this.lblEmails.DataBindings.Add(new Binding("Enabled", this.synchronizerViewBindingSource, "SendEmailReports", true, DataSourceUpdateMode.Never));
      this.lblEmails.ForeColor = Color.Black;
      this.lblEmails.Name = "lblEmails";

      resources.ApplyResources(this.chkSendEmailReport, "chkSendEmailReport");
      this.chkSendEmailReport.DataBindings.Add(new Binding("Checked", this.synchronizerViewBindingSource, "SendEmailReports", true, DataSourceUpdateMode.OnPropertyChanged));
      this.chkSendEmailReport.ForeColor = Color.Black;
      this.chkSendEmailReport.Name = "chkSendEmailReport";

      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.Controls.Add(this.textBoxEmails);
      this.Controls.Add(this.chkSendEmailReport);
      this.Controls.Add(this.panelSeparator);
      this.Controls.Add(this.lblEmails);
      this.Controls.Add(this.lblDescription);
      this.Controls.Add(this.lblUserOptions);
      this.Name = "OptionsEmailReport";
      ((ISupportInitialize)this.synchronizerViewBindingSource).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();

      base.Dispose(disposing);
    }
  }
}
