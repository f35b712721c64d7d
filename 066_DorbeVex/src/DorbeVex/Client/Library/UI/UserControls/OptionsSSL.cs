/*
 * A settings page shows the account's EnableSSL flag as a pair of radio buttons and writes it back
 * when the host commits. The constructor builds the controls and, outside the designer, loads the
 * flag into the buttons. EndEdit stores whether "Yes" is checked and saves, while CancelEdit
 * reloads the buttons from the settings, dropping any change not yet committed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.UserControls
{
    public class OptionsSSL : UserControl, IEditableObject
    {
        /// <summary>
        /// Null in the designer, where the constructor returns before reading Global.Account.
        /// </summary>
        private Common.UserSettings settings = null;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label label1;
        private RadioButton radioButtonYes;
        private RadioButton radioButtonNo;
        private Label label3;

        public OptionsSSL()
        {
            initComponent();
            
            // Check that we are not just in the designer!
            if (Common.DesignerDetector.IsComponentInDesignMode(this))
                return;

            this.settings = Global.Account.Settings;

            // Load the settings the first time
            this.loadSettings();
        }

        /// <summary>
        /// Both buttons are set explicitly: with EnableSSL false, Yes is cleared and No is checked,
        /// which matches the designer default.
        /// </summary>
        private void loadSettings()
        {
            this.radioButtonYes.Checked = settings.EnableSSL;
            this.radioButtonNo.Checked = !settings.EnableSSL;
        }

        #region IEditableObject Members

        /// <summary>
        /// Nothing to snapshot, since the settings are only written in EndEdit.
        /// </summary>
        public void BeginEdit()
        {
        }

        public void CancelEdit()
        {
            loadSettings();
        }

        /// <summary>
        /// Only radioButtonYes is read; both buttons share panel7 as auto-check radio buttons, so
        /// when No is checked Yes is clear and false is stored.
        /// </summary>
        public void EndEdit()
        {
            this.settings.EnableSSL = this.radioButtonYes.Checked;
            this.settings.Save();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose( disposing );
        }

        private void initComponent()
        {
            // The resource manager supplies label3's longer explanation text from the control's
            // resources.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsSSL));
			panel6 = new Panel();
			lblHeader = new Label();
			panel7 = new Panel();
			label3 = new Label();
			label1 = new Label();
			radioButtonYes = new RadioButton();
			radioButtonNo = new RadioButton();
			panel7.SuspendLayout();
			SuspendLayout();
			
			panel6.BackColor = Color.Gray;
			panel6.Dock = DockStyle.Top;
			panel6.Location = new Point(0, 30);
			panel6.Name = "panel6";
			panel6.Size = new Size(419, 1);
			panel6.TabIndex = 20;
			
			lblHeader.Dock = DockStyle.Top;
			lblHeader.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Bold);
			lblHeader.ImeMode = ImeMode.NoControl;
			lblHeader.Location = new Point(0, 0);
			lblHeader.Name = "lblHeader";
			lblHeader.Size = new Size(419, 30);
			lblHeader.TabIndex = 19;
			lblHeader.Text = "Set your preferred privacy settings";
			lblHeader.TextAlign = ContentAlignment.MiddleLeft;
			
			// Both radio buttons sit in the same panel, which makes them one mutually exclusive
			// group.
			panel7.Controls.Add(label3);
			panel7.Controls.Add(label1);
			panel7.Controls.Add(radioButtonYes);
			panel7.Controls.Add(radioButtonNo);
			panel7.Dock = DockStyle.Top;
			panel7.Location = new Point(0, 31);
			panel7.Name = "panel10";
			panel7.Size = new Size(419, 152);
			panel7.TabIndex = 50;
			
			label3.Location = new Point(17, 33);
			label3.Name = "label3";
			label3.Size = new Size(399, 60);
			label3.TabIndex = 3;
			label3.Text = resources.GetString("label3.Text");
			
			label1.AutoSize = true;
			label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			label1.Location = new Point(14, 12);
			label1.Name = "label1";
			label1.Size = new Size(167, 13);
			label1.TabIndex = 2;
			label1.Text = "Encrypt all transmitted data";
			
			radioButtonYes.AutoSize = true;
			radioButtonYes.Location = new Point(33, 119);
			radioButtonYes.Name = "radioButtonYes";
			radioButtonYes.Size = new Size(192, 17);
			radioButtonYes.TabIndex = 1;
			radioButtonYes.Text = "Yes, always encrypt transmitted data";
			radioButtonYes.UseVisualStyleBackColor = true;
			
			// No starts checked, so the page shows the off state in the designer, where
			// loadSettings never runs; it is also placed above Yes (y=96 against 119) and comes
			// first in tab order.
			radioButtonNo.AutoSize = true;
			radioButtonNo.Checked = true;
			radioButtonNo.Location = new Point(33, 96);
			radioButtonNo.Name = "radioButtonNo";
			radioButtonNo.Size = new Size(77, 17);
			radioButtonNo.TabIndex = 0;
			radioButtonNo.TabStop = true;
			radioButtonNo.Text = "No, thanks";
			radioButtonNo.UseVisualStyleBackColor = true;
			
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			// Added in reverse so that top docking puts the header first, the rule at y=30 and the
			// panel at y=31.
			Controls.Add(panel7);
			Controls.Add(panel6);
			Controls.Add(lblHeader);
			Name = "OptionsSSL";
			Size = new Size(419, 302);
			panel7.ResumeLayout(false);
			panel7.PerformLayout();
			ResumeLayout(false);
        }
    }
}
