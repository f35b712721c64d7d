/*
 * Hosts the change-password fields and shows the presenter's warnings and information in message
 * boxes with the branded caption. The three text boxes and the button's Enabled state are bound
 * through one binding source, which has no live object until the presenter connects and is emptied
 * again on disconnect. When the account's credentials are by SSO, the constructor shows a warning
 * and disables the whole password panel, button included.
 */
namespace DorbeVex.Client.Library.UI.UserControls.Options
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using VALSAFEN.Client.Core;
  using DorbeVex.Client.Library.MVP;
  using DorbeVex.Client.Library.MVP.Views.Core;
  using DorbeVex.Client.Library.UI.Controls;

  /// <summary>
  /// Password page. The presenter holds the three field values and IsValid, and the view
  /// only binds to them and forwards the click.
  /// </summary>
  public class OptionsChangePassword : ViewUserControl<IChangePasswordPresenter>, IChangePasswordView, IOptionsPage
  {
    private Panel panelSeparator;
    private Label lblUserOptions;
    private IContainer components;
    private BindingSource synchronizerViewBindingSource;
    private ErrorProvider synchronizerViewErrorProvider;
    private TableLayoutPanel tableLayoutPanel;
    private Panel panelPasswords;
    private TextBox txtCurrentPassword;
    private TextBox txtNewPassword;
    private TextBox txtConfirmPassword;
    private Label label1;
    private Label label5;
    private Label label3;
    private ColorButton btnChangePassword;
    private Label warningChangePasswordForbidden;

    public OptionsChangePassword()
    {
      this.InitializeComponent();

      if (DesignMode)
        return;
      
      // This runs only at run time, after InitializeComponent, so the designer still shows the
      // fields enabled.
      if (Global.Account.Credentials.IsBySso)
      {
        this.warningChangePasswordForbidden.Visible = true;
        this.panelPasswords.Enabled = false;
      }
    }

    #region IOptionsPage Members

    public string Caption {
      get { return this.lblUserOptions.Text; }
      set { this.lblUserOptions.Text = value; }
    }

    #endregion

    protected override void OnPresenterConnected(IChangePasswordPresenter presenter)
    {
      // Pointing the binding source at the presenter makes the bindings from InitializeComponent
      // live; with OnPropertyChanged each keystroke is written to the presenter.
      this.synchronizerViewBindingSource.DataSource = presenter;
      // Replaces the error provider made in InitializeComponent with one on the same source that
      // shows errors without blinking.
      this.synchronizerViewErrorProvider = new ErrorProvider(this)
      {
        DataSource = this.synchronizerViewBindingSource, BlinkStyle = ErrorBlinkStyle.NeverBlink
      };
    }

    protected override void OnPresenterDisconnected(IChangePasswordPresenter presenter)
    {
      // Clearing both data sources detaches the controls, so they stop reading and writing the old
      // presenter.
      this.synchronizerViewBindingSource.DataSource = null;
      this.synchronizerViewErrorProvider.DataSource = null;
    }

    public void NotifyWarning(String message) 
    {
      ElriVia.Show(
        this, 
        message,
         VALSAFEN.Client.Core.Global.RebrandingHolder.ApplicationCaptionBranded,
         ElriViaButtons.OK, 
         MessageBoxIcon.Warning, 
         null);
    }

    public void NotifyInformation(String message) 
    {
      ElriVia.Show(
        this, 
        message, 
        VALSAFEN.Client.Core.Global.RebrandingHolder.ApplicationCaptionBranded, 
        ElriViaButtons.OK,
        MessageBoxIcon.Information,
        null);
    }

    private void btnChangePassword_Click(object sender, EventArgs e)
    {
      // The button is enabled only while its binding reports IsValid as true. The
      // presenter decides what happens next.
      this.Presenter.ChangePassword();
    }

    /// <summary>
    /// The binding source starts with the presenter interface type as its DataSource, so bindings
    /// can name its properties before any presenter exists; UseSystemPasswordChar masks all three
    /// boxes.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsChangePassword));
      this.panelSeparator = new Panel();
      this.lblUserOptions = new Label();
      this.synchronizerViewBindingSource = new BindingSource(this.components);
      this.synchronizerViewErrorProvider = new ErrorProvider(this.components);
      this.tableLayoutPanel = new TableLayoutPanel();
      this.warningChangePasswordForbidden = new Label();
      this.panelPasswords = new Panel();
      this.txtCurrentPassword = new TextBox();
      this.txtNewPassword = new TextBox();
      this.txtConfirmPassword = new TextBox();
      this.label1 = new Label();
      this.label5 = new Label();
      this.label3 = new Label();
      this.btnChangePassword = new ColorButton();
      ((ISupportInitialize)this.synchronizerViewBindingSource).BeginInit();
      ((ISupportInitialize)this.synchronizerViewErrorProvider).BeginInit();
      this.tableLayoutPanel.SuspendLayout();
      this.panelPasswords.SuspendLayout();
      this.SuspendLayout();

      this.panelSeparator.BackColor = Color.Gray;
      resources.ApplyResources(this.panelSeparator, "panelSeparator");
      this.panelSeparator.Name = "panelSeparator";

      resources.ApplyResources(this.lblUserOptions, "lblUserOptions");
      this.lblUserOptions.Name = "lblUserOptions";

      this.synchronizerViewBindingSource.DataSource = typeof(IChangePasswordPresenter);

      this.synchronizerViewErrorProvider.ContainerControl = this;
      this.synchronizerViewErrorProvider.DataSource = this.synchronizerViewBindingSource;

      resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
      this.tableLayoutPanel.Controls.Add(this.warningChangePasswordForbidden, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.panelPasswords, 0, 1);
      this.tableLayoutPanel.Name = "tableLayoutPanel";

      resources.ApplyResources(this.warningChangePasswordForbidden, "warningChangePasswordForbidden");
      this.warningChangePasswordForbidden.ForeColor = Color.DarkRed;
      this.warningChangePasswordForbidden.Name = "warningChangePasswordForbidden";

      this.panelPasswords.Controls.Add(this.txtCurrentPassword);
      this.panelPasswords.Controls.Add(this.txtNewPassword);
      this.panelPasswords.Controls.Add(this.txtConfirmPassword);
      this.panelPasswords.Controls.Add(this.label1);
      this.panelPasswords.Controls.Add(this.label5);
      this.panelPasswords.Controls.Add(this.label3);
      this.panelPasswords.Controls.Add(this.btnChangePassword);
      resources.ApplyResources(this.panelPasswords, "panelPasswords");
      this.panelPasswords.Name = "panelPasswords";

      this.txtCurrentPassword.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "CurrentPassword", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtCurrentPassword, "txtCurrentPassword");
      this.txtCurrentPassword.Name = "txtCurrentPassword";
      this.txtCurrentPassword.UseSystemPasswordChar = true;

      this.txtNewPassword.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "NewPassword", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtNewPassword, "txtNewPassword");
      this.txtNewPassword.Name = "txtNewPassword";
      this.txtNewPassword.UseSystemPasswordChar = true;

      this.txtConfirmPassword.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "ConfirmNewPassword", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtConfirmPassword, "txtConfirmPassword");
      this.txtConfirmPassword.Name = "txtConfirmPassword";
      this.txtConfirmPassword.UseSystemPasswordChar = true;

      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";

      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";

      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";

      this.btnChangePassword.DataBindings.Add(new Binding("Enabled", this.synchronizerViewBindingSource, "IsValid", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.btnChangePassword, "btnChangePassword");
      this.btnChangePassword.Name = "btnChangePassword";
      this.btnChangePassword.Click += new EventHandler(this.btnChangePassword_Click);

      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.panelSeparator);
      this.Controls.Add(this.lblUserOptions);
      this.Name = "OptionsChangePassword";
      ((ISupportInitialize)this.synchronizerViewBindingSource).EndInit();
      ((ISupportInitialize)this.synchronizerViewErrorProvider).EndInit();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.panelPasswords.ResumeLayout(false);
      this.panelPasswords.PerformLayout();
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
