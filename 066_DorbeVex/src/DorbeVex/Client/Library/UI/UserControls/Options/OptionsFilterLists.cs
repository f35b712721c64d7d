/*
 * Edits include and exclude filter lists for files and folders through a presenter, with three
 * radio buttons choosing all filters off, the include lists or the exclude lists. Text boxes and
 * radio buttons are bound to presenter properties, and on connect the view also copies the four
 * filter texts and the mode into the controls. One handler, run on each radio change and once
 * after loading, enables only the two text boxes of the chosen mode. Presenter warnings show in a
 * message box with the branded caption.
 */
namespace DorbeVex.Client.Library.UI.UserControls.Options
{
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  using DorbeVex.Client.Library.MVP;
  using DorbeVex.Client.Library.MVP.Views.Core;

  public class OptionsFilterLists : ViewUserControl<IOptionsFilterListsPresenter>, IOptionsFilterListsView
  {
    private IContainer components;
    private TextBox txtIncludeFilesFilterList;
    private TextBox txtExcludeFilesFilterList;
    private BindingSource synchronizerViewBindingSource;
    private ErrorProvider synchronizerViewErrorProvider;
    private Panel panelLine;
    private TableLayoutPanel tableLayoutPanel;
    private TextBox txtIncludeFoldersFilterList;
    private TextBox txtExcludeFoldersFilterList;
    private Label label1;
    private Label label2;
    private Label label6;
    private Label label4;
    private RadioButton rbDisableFilterLists;
    private RadioButton rbEnableIncludeFilterList;
    private Label lblFilterHint;
    private RadioButton rbEnableExcludeFilterList;
    private Label label3;

    public OptionsFilterLists()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Runs right after the binding source is pointed at the presenter and copies its values into
    /// the controls.
    /// </summary>
    private void InitializeValuesFromPresenter()
    {
      this.txtIncludeFilesFilterList.Text = this.Presenter.IncludeFilesFilter;
      this.txtIncludeFoldersFilterList.Text = this.Presenter.IncludeFoldersFilter;

      this.txtExcludeFilesFilterList.Text = this.Presenter.ExcludeFilesFilter;
      this.txtExcludeFoldersFilterList.Text = this.Presenter.ExcludeFoldersFilter;

      // Include wins when both flags are true; when neither is, the disable button is checked.
      if (this.Presenter.IncludeFilterEnabled)
        this.rbEnableIncludeFilterList.Checked = true;
      else
        if (this.Presenter.ExcludeFilterEnabled)
          this.rbEnableExcludeFilterList.Checked = true;
        else
          this.rbDisableFilterLists.Checked = true;

      // Called directly because rbDisableFilterLists starts checked, so loading a disabled state
      // raises no CheckedChanged and the handler would not run otherwise.
      this.EnablePanels_EventHandler(this, System.EventArgs.Empty);
    }

    #region IProductView implementation

    protected override void OnPresenterConnected(IOptionsFilterListsPresenter presenter)
    {
      this.synchronizerViewBindingSource.DataSource = presenter;
      // A new never-blinking error provider on the same source replaces the one made in
      // InitializeComponent.
      this.synchronizerViewErrorProvider = new ErrorProvider(this) { DataSource = this.synchronizerViewBindingSource, BlinkStyle = ErrorBlinkStyle.NeverBlink };

      this.InitializeValuesFromPresenter();
    }

    protected override void OnPresenterDisconnected(IOptionsFilterListsPresenter presenter)
    {
      // Clearing both sources detaches the controls from the old presenter.
      this.synchronizerViewBindingSource.DataSource = null;
      this.synchronizerViewErrorProvider.DataSource = null;
    }

    public void NotifyWarning(string message) 
    {
      ElriVia.Show(
        this, 
        message,
        VALSAFEN.Client.Core.Global.RebrandingHolder.ApplicationCaptionBranded,
        ElriViaButtons.OK, 
        MessageBoxIcon.Warning, 
        null);
    }
    #endregion

    /// <summary>
    /// With the disable button checked all four boxes are disabled; with include checked only the
    /// two include boxes are enabled, and likewise for exclude.
    /// </summary>
    private void EnablePanels_EventHandler(object sender, System.EventArgs e)
    {
      this.txtIncludeFilesFilterList.Enabled = this.rbEnableIncludeFilterList.Checked;
      this.txtIncludeFoldersFilterList.Enabled = this.rbEnableIncludeFilterList.Checked;

      this.txtExcludeFilesFilterList.Enabled = this.rbEnableExcludeFilterList.Checked;
      this.txtExcludeFoldersFilterList.Enabled = this.rbEnableExcludeFilterList.Checked;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsFilterLists));
      this.synchronizerViewBindingSource = new BindingSource(this.components);
      this.txtIncludeFilesFilterList = new TextBox();
      this.txtExcludeFilesFilterList = new TextBox();
      this.synchronizerViewErrorProvider = new ErrorProvider(this.components);
      this.panelLine = new Panel();
      this.tableLayoutPanel = new TableLayoutPanel();
      this.rbDisableFilterLists = new RadioButton();
      this.rbEnableIncludeFilterList = new RadioButton();
      this.lblFilterHint = new Label();
      this.txtIncludeFoldersFilterList = new TextBox();
      this.rbEnableExcludeFilterList = new RadioButton();
      this.txtExcludeFoldersFilterList = new TextBox();
      this.label1 = new Label();
      this.label2 = new Label();
      this.label6 = new Label();
      this.label4 = new Label();
      this.label3 = new Label();
      ((ISupportInitialize)this.synchronizerViewBindingSource).BeginInit();
      ((ISupportInitialize)this.synchronizerViewErrorProvider).BeginInit();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();

      this.synchronizerViewBindingSource.DataSource = typeof(IOptionsFilterListsPresenter);

      this.txtIncludeFilesFilterList.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "IncludeFilesFilter", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtIncludeFilesFilterList, "txtIncludeFilesFilterList");
      this.txtIncludeFilesFilterList.Name = "txtIncludeFilesFilterList";

      this.txtExcludeFilesFilterList.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "ExcludeFilesFilter", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtExcludeFilesFilterList, "txtExcludeFilesFilterList");
      this.txtExcludeFilesFilterList.Name = "txtExcludeFilesFilterList";

      this.synchronizerViewErrorProvider.ContainerControl = this;
      this.synchronizerViewErrorProvider.DataSource = this.synchronizerViewBindingSource;

      this.panelLine.BackColor = Color.Gray;
      resources.ApplyResources(this.panelLine, "panelLine");
      this.panelLine.Name = "panelLine";

      resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
      this.tableLayoutPanel.Controls.Add(this.rbDisableFilterLists, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.rbEnableIncludeFilterList, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.lblFilterHint, 1, 7);
      this.tableLayoutPanel.Controls.Add(this.txtIncludeFilesFilterList, 4, 2);
      this.tableLayoutPanel.Controls.Add(this.txtExcludeFilesFilterList, 4, 5);
      this.tableLayoutPanel.Controls.Add(this.txtIncludeFoldersFilterList, 4, 3);
      this.tableLayoutPanel.Controls.Add(this.rbEnableExcludeFilterList, 1, 4);
      this.tableLayoutPanel.Controls.Add(this.txtExcludeFoldersFilterList, 4, 6);
      this.tableLayoutPanel.Controls.Add(this.label1, 3, 2);
      this.tableLayoutPanel.Controls.Add(this.label2, 3, 3);
      this.tableLayoutPanel.Controls.Add(this.label6, 3, 5);
      this.tableLayoutPanel.Controls.Add(this.label4, 3, 6);
      this.tableLayoutPanel.Name = "tableLayoutPanel";

      resources.ApplyResources(this.rbDisableFilterLists, "rbDisableFilterLists");
      this.rbDisableFilterLists.Checked = true;
      this.tableLayoutPanel.SetColumnSpan(this.rbDisableFilterLists, 4);
      this.rbDisableFilterLists.DataBindings.Add(new Binding("Checked", this.synchronizerViewBindingSource, "AllFiltersDisabled", true, DataSourceUpdateMode.OnPropertyChanged));
      this.rbDisableFilterLists.Name = "rbDisableFilterLists";
      this.rbDisableFilterLists.TabStop = true;
      this.rbDisableFilterLists.UseVisualStyleBackColor = true;
      this.rbDisableFilterLists.CheckedChanged += new System.EventHandler(this.EnablePanels_EventHandler);

      resources.ApplyResources(this.rbEnableIncludeFilterList, "rbEnableIncludeFilterList");
      this.tableLayoutPanel.SetColumnSpan(this.rbEnableIncludeFilterList, 4);
      this.rbEnableIncludeFilterList.DataBindings.Add(new Binding("Checked", this.synchronizerViewBindingSource, "IncludeFilterEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
      this.rbEnableIncludeFilterList.Name = "rbEnableIncludeFilterList";
      this.rbEnableIncludeFilterList.UseVisualStyleBackColor = true;
      this.rbEnableIncludeFilterList.CheckedChanged += new System.EventHandler(this.EnablePanels_EventHandler);

      resources.ApplyResources(this.lblFilterHint, "lblFilterHint");
      this.tableLayoutPanel.SetColumnSpan(this.lblFilterHint, 4);
      this.lblFilterHint.Name = "lblFilterHint";

      this.txtIncludeFoldersFilterList.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "IncludeFoldersFilter", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtIncludeFoldersFilterList, "txtIncludeFoldersFilterList");
      this.txtIncludeFoldersFilterList.Name = "txtIncludeFoldersFilterList";

      resources.ApplyResources(this.rbEnableExcludeFilterList, "rbEnableExcludeFilterList");
      this.tableLayoutPanel.SetColumnSpan(this.rbEnableExcludeFilterList, 4);
      this.rbEnableExcludeFilterList.DataBindings.Add(new Binding("Checked", this.synchronizerViewBindingSource, "ExcludeFilterEnabled", true, DataSourceUpdateMode.OnPropertyChanged));
      this.rbEnableExcludeFilterList.Name = "rbEnableExcludeFilterList";
      this.rbEnableExcludeFilterList.UseVisualStyleBackColor = true;
      this.rbEnableExcludeFilterList.CheckedChanged += new System.EventHandler(this.EnablePanels_EventHandler);

      this.txtExcludeFoldersFilterList.DataBindings.Add(new Binding("Text", this.synchronizerViewBindingSource, "ExcludeFoldersFilter", true, DataSourceUpdateMode.OnPropertyChanged));
      resources.ApplyResources(this.txtExcludeFoldersFilterList, "txtExcludeFoldersFilterList");
      this.txtExcludeFoldersFilterList.Name = "txtExcludeFoldersFilterList";

      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";

      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";

      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";

      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";

      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";

      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.panelLine);
      this.Controls.Add(this.label3);
      this.Name = "OptionsFilterLists";
      ((ISupportInitialize)this.synchronizerViewBindingSource).EndInit();
      ((ISupportInitialize)this.synchronizerViewErrorProvider).EndInit();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
