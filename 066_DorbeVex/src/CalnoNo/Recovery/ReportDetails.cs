/*
 * Displays a recovery report in a dialog with two tabbed lists: recovered file paths, and failed
 * files each shown as name then error message. The constructor creates the controls, then fills
 * both lists from the report.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.Recovery
{
	public class ReportDetails : VALSAFENForm
	{
		private System.Windows.Forms.StatusBar stbBottom;
		private System.Windows.Forms.TabControl tabDetails;
		private System.Windows.Forms.TabPage tbpSucces;
		private System.Windows.Forms.ListBox lstSucces;
		private System.Windows.Forms.TabPage tbpErrors;
		private System.Windows.Forms.ListBox lstErrors;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ReportDetails(RecoveryReport report, bool aborted)
		{
			// Must run first: the list fields stay null until this creates them.
			InitializeComponent();
			lstSucces.Items.Clear();
			foreach (string s in report.RecoveryFiles)
			{
				lstSucces.Items.Add(s);
			}
			lstErrors.Items.Clear();
			foreach (ErrorFile err in report.ErrorFiles)
			{
				lstErrors.Items.Add(String.Format("{0} {1}", err.FileName, err.ErrorMessage));
			}
			if (aborted)
			{
				// Added after the file errors, so the abort notice is always last in the errors
				// list.
				lstErrors.Items.Add(SR.RecoverProgress.ReportAborted);
			}
			// The success tab opens first even when there are errors.
			tabDetails.SelectedTab = tbpSucces;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReportDetails));
			this.stbBottom = new System.Windows.Forms.StatusBar();
			this.tabDetails = new System.Windows.Forms.TabControl();
			this.tbpSucces = new System.Windows.Forms.TabPage();
			this.lstSucces = new System.Windows.Forms.ListBox();
			this.tbpErrors = new System.Windows.Forms.TabPage();
			this.lstErrors = new System.Windows.Forms.ListBox();
			this.tabDetails.SuspendLayout();
			this.tbpSucces.SuspendLayout();
			this.tbpErrors.SuspendLayout();
			this.SuspendLayout();
			// 
			// stbBottom
			// 
			this.stbBottom.AccessibleDescription = resources.GetString("stbBottom.AccessibleDescription");
			this.stbBottom.AccessibleName = resources.GetString("stbBottom.AccessibleName");
			this.stbBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("stbBottom.Anchor")));
			this.stbBottom.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("stbBottom.BackgroundImage")));
			this.stbBottom.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("stbBottom.Dock")));
			this.stbBottom.Enabled = ((bool)(resources.GetObject("stbBottom.Enabled")));
			this.stbBottom.Font = ((System.Drawing.Font)(resources.GetObject("stbBottom.Font")));
			this.stbBottom.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("stbBottom.ImeMode")));
			this.stbBottom.Location = ((System.Drawing.Point)(resources.GetObject("stbBottom.Location")));
			this.stbBottom.Name = "stbBottom";
			this.stbBottom.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("stbBottom.RightToLeft")));
			this.stbBottom.ShowPanels = true;
			this.stbBottom.Size = ((System.Drawing.Size)(resources.GetObject("stbBottom.Size")));
			this.stbBottom.TabIndex = ((int)(resources.GetObject("stbBottom.TabIndex")));
			this.stbBottom.Text = resources.GetString("stbBottom.Text");
			this.stbBottom.Visible = ((bool)(resources.GetObject("stbBottom.Visible")));
			// 
			// tabDetails
			// 
			this.tabDetails.AccessibleDescription = resources.GetString("tabDetails.AccessibleDescription");
			this.tabDetails.AccessibleName = resources.GetString("tabDetails.AccessibleName");
			this.tabDetails.Alignment = ((System.Windows.Forms.TabAlignment)(resources.GetObject("tabDetails.Alignment")));
			this.tabDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabDetails.Anchor")));
			this.tabDetails.Appearance = ((System.Windows.Forms.TabAppearance)(resources.GetObject("tabDetails.Appearance")));
			this.tabDetails.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabDetails.BackgroundImage")));
			this.tabDetails.Controls.Add(this.tbpSucces);
			this.tabDetails.Controls.Add(this.tbpErrors);
			this.tabDetails.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabDetails.Dock")));
			this.tabDetails.Enabled = ((bool)(resources.GetObject("tabDetails.Enabled")));
			this.tabDetails.Font = ((System.Drawing.Font)(resources.GetObject("tabDetails.Font")));
			this.tabDetails.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabDetails.ImeMode")));
			this.tabDetails.ItemSize = ((System.Drawing.Size)(resources.GetObject("tabDetails.ItemSize")));
			this.tabDetails.Location = ((System.Drawing.Point)(resources.GetObject("tabDetails.Location")));
			this.tabDetails.Name = "tabDetails";
			this.tabDetails.Padding = ((System.Drawing.Point)(resources.GetObject("tabDetails.Padding")));
			this.tabDetails.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabDetails.RightToLeft")));
			this.tabDetails.SelectedIndex = 0;
			this.tabDetails.ShowToolTips = ((bool)(resources.GetObject("tabDetails.ShowToolTips")));
			this.tabDetails.Size = ((System.Drawing.Size)(resources.GetObject("tabDetails.Size")));
			this.tabDetails.TabIndex = ((int)(resources.GetObject("tabDetails.TabIndex")));
			this.tabDetails.Text = resources.GetString("tabDetails.Text");
			this.tabDetails.Visible = ((bool)(resources.GetObject("tabDetails.Visible")));
			// 
			// tbpSucces
			// 
			this.tbpSucces.AccessibleDescription = resources.GetString("tbpSucces.AccessibleDescription");
			this.tbpSucces.AccessibleName = resources.GetString("tbpSucces.AccessibleName");
			this.tbpSucces.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tbpSucces.Anchor")));
			this.tbpSucces.AutoScroll = ((bool)(resources.GetObject("tbpSucces.AutoScroll")));
			this.tbpSucces.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tbpSucces.AutoScrollMargin")));
			this.tbpSucces.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tbpSucces.AutoScrollMinSize")));
			this.tbpSucces.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbpSucces.BackgroundImage")));
			this.tbpSucces.Controls.Add(this.lstSucces);
			this.tbpSucces.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tbpSucces.Dock")));
			this.tbpSucces.Enabled = ((bool)(resources.GetObject("tbpSucces.Enabled")));
			this.tbpSucces.Font = ((System.Drawing.Font)(resources.GetObject("tbpSucces.Font")));
			this.tbpSucces.ImageIndex = ((int)(resources.GetObject("tbpSucces.ImageIndex")));
			this.tbpSucces.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tbpSucces.ImeMode")));
			this.tbpSucces.Location = ((System.Drawing.Point)(resources.GetObject("tbpSucces.Location")));
			this.tbpSucces.Name = "tbpSucces";
			this.tbpSucces.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tbpSucces.RightToLeft")));
			this.tbpSucces.Size = ((System.Drawing.Size)(resources.GetObject("tbpSucces.Size")));
			this.tbpSucces.TabIndex = ((int)(resources.GetObject("tbpSucces.TabIndex")));
			this.tbpSucces.Text = resources.GetString("tbpSucces.Text");
			this.tbpSucces.ToolTipText = resources.GetString("tbpSucces.ToolTipText");
			this.tbpSucces.Visible = ((bool)(resources.GetObject("tbpSucces.Visible")));
			// 
			// lstSucces
			// 
			this.lstSucces.AccessibleDescription = resources.GetString("lstSucces.AccessibleDescription");
			this.lstSucces.AccessibleName = resources.GetString("lstSucces.AccessibleName");
			this.lstSucces.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lstSucces.Anchor")));
			this.lstSucces.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lstSucces.BackgroundImage")));
			this.lstSucces.ColumnWidth = ((int)(resources.GetObject("lstSucces.ColumnWidth")));
			this.lstSucces.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lstSucces.Dock")));
			this.lstSucces.Enabled = ((bool)(resources.GetObject("lstSucces.Enabled")));
			this.lstSucces.Font = ((System.Drawing.Font)(resources.GetObject("lstSucces.Font")));
			this.lstSucces.HorizontalExtent = ((int)(resources.GetObject("lstSucces.HorizontalExtent")));
			this.lstSucces.HorizontalScrollbar = ((bool)(resources.GetObject("lstSucces.HorizontalScrollbar")));
			this.lstSucces.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lstSucces.ImeMode")));
			this.lstSucces.IntegralHeight = ((bool)(resources.GetObject("lstSucces.IntegralHeight")));
			this.lstSucces.ItemHeight = ((int)(resources.GetObject("lstSucces.ItemHeight")));
			this.lstSucces.Location = ((System.Drawing.Point)(resources.GetObject("lstSucces.Location")));
			this.lstSucces.Name = "lstSucces";
			this.lstSucces.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lstSucces.RightToLeft")));
			this.lstSucces.ScrollAlwaysVisible = ((bool)(resources.GetObject("lstSucces.ScrollAlwaysVisible")));
			this.lstSucces.Size = ((System.Drawing.Size)(resources.GetObject("lstSucces.Size")));
			this.lstSucces.TabIndex = ((int)(resources.GetObject("lstSucces.TabIndex")));
			this.lstSucces.Visible = ((bool)(resources.GetObject("lstSucces.Visible")));
			// 
			// tbpErrors
			// 
			this.tbpErrors.AccessibleDescription = resources.GetString("tbpErrors.AccessibleDescription");
			this.tbpErrors.AccessibleName = resources.GetString("tbpErrors.AccessibleName");
			this.tbpErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tbpErrors.Anchor")));
			this.tbpErrors.AutoScroll = ((bool)(resources.GetObject("tbpErrors.AutoScroll")));
			this.tbpErrors.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tbpErrors.AutoScrollMargin")));
			this.tbpErrors.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tbpErrors.AutoScrollMinSize")));
			this.tbpErrors.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tbpErrors.BackgroundImage")));
			this.tbpErrors.Controls.Add(this.lstErrors);
			this.tbpErrors.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tbpErrors.Dock")));
			this.tbpErrors.Enabled = ((bool)(resources.GetObject("tbpErrors.Enabled")));
			this.tbpErrors.Font = ((System.Drawing.Font)(resources.GetObject("tbpErrors.Font")));
			this.tbpErrors.ImageIndex = ((int)(resources.GetObject("tbpErrors.ImageIndex")));
			this.tbpErrors.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tbpErrors.ImeMode")));
			this.tbpErrors.Location = ((System.Drawing.Point)(resources.GetObject("tbpErrors.Location")));
			this.tbpErrors.Name = "tbpErrors";
			this.tbpErrors.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tbpErrors.RightToLeft")));
			this.tbpErrors.Size = ((System.Drawing.Size)(resources.GetObject("tbpErrors.Size")));
			this.tbpErrors.TabIndex = ((int)(resources.GetObject("tbpErrors.TabIndex")));
			this.tbpErrors.Text = resources.GetString("tbpErrors.Text");
			this.tbpErrors.ToolTipText = resources.GetString("tbpErrors.ToolTipText");
			this.tbpErrors.Visible = ((bool)(resources.GetObject("tbpErrors.Visible")));
			// 
			// lstErrors
			// 
			this.lstErrors.AccessibleDescription = resources.GetString("lstErrors.AccessibleDescription");
			this.lstErrors.AccessibleName = resources.GetString("lstErrors.AccessibleName");
			this.lstErrors.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lstErrors.Anchor")));
			this.lstErrors.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("lstErrors.BackgroundImage")));
			this.lstErrors.ColumnWidth = ((int)(resources.GetObject("lstErrors.ColumnWidth")));
			this.lstErrors.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lstErrors.Dock")));
			this.lstErrors.Enabled = ((bool)(resources.GetObject("lstErrors.Enabled")));
			this.lstErrors.Font = ((System.Drawing.Font)(resources.GetObject("lstErrors.Font")));
			this.lstErrors.HorizontalExtent = ((int)(resources.GetObject("lstErrors.HorizontalExtent")));
			this.lstErrors.HorizontalScrollbar = ((bool)(resources.GetObject("lstErrors.HorizontalScrollbar")));
			this.lstErrors.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lstErrors.ImeMode")));
			this.lstErrors.IntegralHeight = ((bool)(resources.GetObject("lstErrors.IntegralHeight")));
			this.lstErrors.ItemHeight = ((int)(resources.GetObject("lstErrors.ItemHeight")));
			this.lstErrors.Location = ((System.Drawing.Point)(resources.GetObject("lstErrors.Location")));
			this.lstErrors.Name = "lstErrors";
			this.lstErrors.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lstErrors.RightToLeft")));
			this.lstErrors.ScrollAlwaysVisible = ((bool)(resources.GetObject("lstErrors.ScrollAlwaysVisible")));
			this.lstErrors.Size = ((System.Drawing.Size)(resources.GetObject("lstErrors.Size")));
			this.lstErrors.TabIndex = ((int)(resources.GetObject("lstErrors.TabIndex")));
			this.lstErrors.Visible = ((bool)(resources.GetObject("lstErrors.Visible")));
			// 
			// ReportDetails
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.tabDetails);
			this.Controls.Add(this.stbBottom);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "ReportDetails";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.tabDetails.ResumeLayout(false);
			this.tbpSucces.ResumeLayout(false);
			this.tbpErrors.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
