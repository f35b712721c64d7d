/*
 * Lists the cultures the localization manager offers in a drop-down and, when the options page
 * commits its edit, saves a changed choice as the application culture. The constructor fills the
 * list and preselects the current culture, and nothing is written until EndEdit. EndEdit saves the
 * pick and applies it to the current thread only when it differs from the current culture, then
 * sets LanguageChanged so the caller can tell that something changed.
 */
namespace DorbeVex.Client.Library.UI.UserControls.Options
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Globalization;
  using System.Windows.Forms;

  using VALSAFEN.Client.Core.Localization;
  using DorbeVex.Client.Library.UI.Controls;

  public class OptionsChangeLanguage : VALSAFENUserControl, IEditableObject, IOptionsPage
  {
    /// <summary>
    /// Backs LanguageChanged; nothing in this class sets it back to false once it is true.
    /// </summary>
    private bool _languageChanged;
    private Label lblPageTitle;
    private Label lblLanguageDescription;
    private Panel panelLine;
    private ComboBox cbLanguage;
    private Label lblLanguage;
    private Container components;

    public OptionsChangeLanguage()
    {
      this.InitializeComponent();

      if (DesignMode)
        return;

      // Filling must come first, because the current culture is searched among the items added
      // here.
      this.FillLocalizationValues();
      this.SelectCurrentApplicationCulture();

      this.Update();
    }

    public string Caption {
      get { return this.lblPageTitle.Text; }
      set { this.lblPageTitle.Text = value; }
    }

    private void FillLocalizationValues()
    {
      Cursor.Current = Cursors.WaitCursor;

      IEnumerable<CultureInfo> availableCultures = LocalizationManager.GetAvailableAppCultures();

      foreach (CultureInfo info in availableCultures)
      {
        // Each item pairs the culture with its native name, first letter upper-cased; for example
        // "français" is shown as "Français".
        this.cbLanguage.Items.Add(new Tuple<CultureInfo, string>(info, this.CapitalizeFirstCharacter(info.NativeName)));
      }
      // The list shows Item2, the text, while Item1 keeps the culture that EndEdit reads back.
      this.cbLanguage.DisplayMember = "Item2";

      Cursor.Current = Cursors.Default;
    }

    private string CapitalizeFirstCharacter(string name)
    {
      char[] nameAsChars = name.ToCharArray();
      nameAsChars[0] = Char.ToUpperInvariant(nameAsChars[0]);

      return new string(nameAsChars);
    }

    private void SelectCurrentApplicationCulture()
    {
      CultureInfo currentCulture = LocalizationManager.GetApplicationCulture();

      int selectedIndex = -1;
      foreach (Tuple<CultureInfo, string> info in this.cbLanguage.Items)
      {
        // If the current culture equals no listed culture, selectedIndex stays -1 and no item is
        // preselected.
        if (info.Item1.Equals(currentCulture)) 
          selectedIndex = this.cbLanguage.Items.IndexOf(info);
      }

      if (selectedIndex >= 0) 
        this.cbLanguage.SelectedIndex = selectedIndex;
    }

    #region IEditableObject Members

    /// <summary>
    /// BeginEdit and CancelEdit do nothing, so no change is applied before EndEdit and a cancel
    /// leaves the drop-down as the user left it.
    /// </summary>
    public void BeginEdit() {}

    public void CancelEdit() {}

    public void EndEdit()
    {
      Tuple<CultureInfo, string> selectedItem = this.cbLanguage.SelectedItem as Tuple<CultureInfo, string>;
      if (selectedItem != null)
      {
        CultureInfo selectedCulture = selectedItem.Item1;
        CultureInfo currentCulture = LocalizationManager.GetApplicationCulture();

        // Confirming the culture already in use neither saves anything nor sets LanguageChanged.
        if (!currentCulture.Equals(selectedCulture))
        {
          LocalizationManager.SaveApplicationCulture(selectedCulture);
          LocalizationManager.SetAppCultureToCurrentThread();

          this.LanguageChanged = true;
        }
      }
    }

    #endregion

    public bool LanguageChanged
    {
      get { return _languageChanged; }
      private set { _languageChanged = value; }
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsChangeLanguage));
      this.lblPageTitle = new Label();
      this.lblLanguageDescription = new Label();
      this.panelLine = new Panel();
      this.cbLanguage = new ComboBox();
      this.lblLanguage = new Label();
      this.SuspendLayout();

      resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
      this.lblPageTitle.BackColor = Color.Transparent;
      this.lblPageTitle.ForeColor = Color.Black;
      this.lblPageTitle.Name = "lblPageTitle";

      resources.ApplyResources(this.lblLanguageDescription, "lblLanguageDescription");
      this.lblLanguageDescription.BackColor = Color.Transparent;
      this.lblLanguageDescription.Name = "lblLanguageDescription";

      this.panelLine.BackColor = Color.Gray;
      resources.ApplyResources(this.panelLine, "panelLine");
      this.panelLine.Name = "panelLine";

      this.cbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cbLanguage.FormattingEnabled = true;
      resources.ApplyResources(this.cbLanguage, "cbLanguage");
      this.cbLanguage.Name = "cbLanguage";

      resources.ApplyResources(this.lblLanguage, "lblLanguage");
      this.lblLanguage.Name = "lblLanguage";

      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      this.Controls.Add(this.lblLanguage);
      this.Controls.Add(this.cbLanguage);
      this.Controls.Add(this.panelLine);
      this.Controls.Add(this.lblLanguageDescription);
      this.Controls.Add(this.lblPageTitle);
      this.Name = "OptionsChangeLanguage";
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
