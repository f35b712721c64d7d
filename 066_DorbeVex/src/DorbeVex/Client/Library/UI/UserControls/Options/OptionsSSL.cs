/*
 * Options page with two radio buttons that switch the EnableSSL user setting: LoadSettings checks
 * one of them from the stored value, EndEdit stores whether the enable button is checked and
 * saves, and CancelEdit reloads the stored value.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.UI.Controls;
using IContainer = System.ComponentModel.IContainer;

namespace DorbeVex.Client.Library.UI.UserControls.Options
{
    public class OptionsSSL: VALSAFENUserControl, IEditableObject, IOptionsPage
    {
        private readonly IUserSettings settings;

        private IContainer components = null;
        private Panel panel1;
        private Label label1;
        private Panel panel2;
        private Label label2;
        private RadioButton enableSSLRadioButton;
        private RadioButton disableSSLRadioButton;
        private Label label3;

        public OptionsSSL()
        {
            this.InitializeComponent();

            // In design mode settings stays null and the designer default, with the disable button
            // checked, is shown.
            if (System.Design.Mode)
                return;

            this.settings = Global.Account.Settings;
            this.LoadSettings();
        }

        public string Caption
        {
            get { return this.label1.Text; }
            set { this.label1.Text = value; }
        }

        private void LoadSettings()
        {
            // Both buttons are set explicitly so exactly one is checked, whatever the designer
            // default.
            this.enableSSLRadioButton.Checked = this.settings.EnableSSL;
            this.disableSSLRadioButton.Checked = !this.settings.EnableSSL;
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
            // Only the enable button is read; the disable button is always its complement.
            this.settings.EnableSSL = this.enableSSLRadioButton.Checked;
            this.settings.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsSSL));
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.panel2 = new Panel();
            this.label3 = new Label();
            this.label2 = new Label();
            this.enableSSLRadioButton = new RadioButton();
            this.disableSSLRadioButton = new RadioButton();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Gray;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.enableSSLRadioButton);
            this.panel2.Controls.Add(this.disableSSLRadioButton);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // enableSSLRadioButton
            // 
            resources.ApplyResources(this.enableSSLRadioButton, "enableSSLRadioButton");
            this.enableSSLRadioButton.Name = "enableSSLRadioButton";
            this.enableSSLRadioButton.UseVisualStyleBackColor = true;
            // 
            // disableSSLRadioButton
            // 
            this.disableSSLRadioButton.Checked = true;
            resources.ApplyResources(this.disableSSLRadioButton, "disableSSLRadioButton");
            this.disableSSLRadioButton.Name = "disableSSLRadioButton";
            this.disableSSLRadioButton.TabStop = true;
            this.disableSSLRadioButton.UseVisualStyleBackColor = true;
            // 
            // OptionsSSL
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Name = "OptionsSSL";
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
