/*
 * Shows the progress of a recovery run in a fixed tool window and builds a report from the
 * processor's per-file success and error events. When the processor raises Finish, the progress
 * control is swapped for a report view that can close the form. Minimizing hides the window behind
 * a tray icon, and the tray menu item or a double-click brings it back. Closing while recovery is
 * still running first asks the progress control to cancel. The processor handlers are attached in
 * the constructor and detached when the form has closed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using VALSAFENControls = DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.Recovery
{
	public class RecoverProgressForm : VALSAFENControls.VALSAFENForm
	{
		private System.Windows.Forms.NotifyIcon notIcon;
		private System.Windows.Forms.ContextMenu cmRestore;
		private System.Windows.Forms.MenuItem miRestore;
		private CalnoNo.Recovery.RecoverProgress ucRecoverProgress;
		
		private System.ComponentModel.IContainer components;

		private RecoveryProcessor _recoveryProcessor;
		private RecoveryReport _report;
		/// <summary>
		/// Starts true and is cleared only by the Finish handler; Closing uses it to decide whether
		/// a cancel request is needed.
		/// </summary>
		private bool _recoverInProgress = true;

		public RecoverProgressForm(RecoveryProcessor recoveryProcessor)
		{
			// InitializeComponent builds the progress control from _recoveryProcessor, so this
			// field must be set before that call.
			_recoveryProcessor = recoveryProcessor;
			_report = new RecoveryReport(recoveryProcessor.FinalDirectory, recoveryProcessor.IncludePath, recoveryProcessor.FilesList.Count);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Replaces the icon that InitializeComponent loaded from resources.
			notIcon.Icon = VALSAFENTools.ImageResource.AppIcon;
			TitleText = string.Format(SR.RecoverProgress.ProcessedTitle, "0%");
			
			_recoveryProcessor.RecoveryItemSuccess += new RecoveryItemHandler(_recoveryProcessor_RecoveryItemSuccess);
			_recoveryProcessor.RecoveryError += new RecoveryErrorHandler(_recoveryProcessor_RecoveryError);
			_recoveryProcessor.Finish += new FinishRecoverHandler(_recoveryProcessor_Finish);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Codigo generado por el Diseñador de Windows Forms
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RecoverProgressForm));
			this.notIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmRestore = new System.Windows.Forms.ContextMenu();
			this.miRestore = new System.Windows.Forms.MenuItem();
			this.ucRecoverProgress = new RecoverProgress(_recoveryProcessor);
			this.SuspendLayout();
			// 
			// notIcon
			// 
			this.notIcon.ContextMenu = this.cmRestore;
			this.notIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notIcon.Icon")));
			this.notIcon.Text = resources.GetString("notIcon.Text");
			this.notIcon.Visible = ((bool)(resources.GetObject("notIcon.Visible")));
			this.notIcon.DoubleClick += new System.EventHandler(this.miRestore_Click);
			// 
			// cmRestore
			// 
			this.cmRestore.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miRestore});
			this.cmRestore.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmRestore.RightToLeft")));
			// 
			// miRestore
			// 
			this.miRestore.Enabled = ((bool)(resources.GetObject("miRestore.Enabled")));
			this.miRestore.Index = 0;
			this.miRestore.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miRestore.Shortcut")));
			this.miRestore.ShowShortcut = ((bool)(resources.GetObject("miRestore.ShowShortcut")));
			this.miRestore.Text = resources.GetString("miRestore.Text");
			this.miRestore.Visible = ((bool)(resources.GetObject("miRestore.Visible")));
			this.miRestore.Click += new System.EventHandler(this.miRestore_Click);
			// 
			// ucRecoverProgress
			// 
			this.ucRecoverProgress.AccessibleDescription = resources.GetString("ucRecoverProgress.AccessibleDescription");
			this.ucRecoverProgress.AccessibleName = resources.GetString("ucRecoverProgress.AccessibleName");
			this.ucRecoverProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ucRecoverProgress.Anchor")));
			this.ucRecoverProgress.AutoScroll = ((bool)(resources.GetObject("ucRecoverProgress.AutoScroll")));
			this.ucRecoverProgress.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ucRecoverProgress.AutoScrollMargin")));
			this.ucRecoverProgress.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ucRecoverProgress.AutoScrollMinSize")));
			this.ucRecoverProgress.BackColor = System.Drawing.SystemColors.Control;
			this.ucRecoverProgress.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucRecoverProgress.BackgroundImage")));
			this.ucRecoverProgress.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ucRecoverProgress.Dock")));
			this.ucRecoverProgress.Enabled = ((bool)(resources.GetObject("ucRecoverProgress.Enabled")));
			this.ucRecoverProgress.Font = ((System.Drawing.Font)(resources.GetObject("ucRecoverProgress.Font")));
			this.ucRecoverProgress.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ucRecoverProgress.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ucRecoverProgress.ImeMode")));
			this.ucRecoverProgress.Location = ((System.Drawing.Point)(resources.GetObject("ucRecoverProgress.Location")));
			this.ucRecoverProgress.Name = "ucRecoverProgress";
			this.ucRecoverProgress.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ucRecoverProgress.RightToLeft")));
			this.ucRecoverProgress.Size = ((System.Drawing.Size)(resources.GetObject("ucRecoverProgress.Size")));
			this.ucRecoverProgress.TabIndex = ((int)(resources.GetObject("ucRecoverProgress.TabIndex")));
			this.ucRecoverProgress.Visible = ((bool)(resources.GetObject("ucRecoverProgress.Visible")));
			// 
			// RecoverProgressForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.ucRecoverProgress);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "RecoverProgressForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Resize += new System.EventHandler(this.RecoverProgressForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RecoverProgressForm_Closing);
			this.Closed += new System.EventHandler(this.RecoverProgressForm_Closed);
			this.ResumeLayout(false);
		}
		#endregion

		private void RecoverProgressForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing during recovery succeeds only if the progress control's Cancel returns true;
			// otherwise the window stays open. After Finish, the form closes without asking.
			if (_recoverInProgress && !ucRecoverProgress.Cancel())
			{
				e.Cancel = true;
			}
		}

		private void RecoverProgressForm_Resize(object sender, System.EventArgs e)
		{
			// A minimized window is hidden entirely and reachable only through the tray icon until
			// miRestore_Click runs.
			if(WindowState == FormWindowState.Minimized)
			{
				notIcon.Visible = true;
				Visible = false;
			}
		}

		private void miRestore_Click(object sender, System.EventArgs e)
		{
			Visible = true;
			WindowState = FormWindowState.Normal;
			notIcon.Visible = false;
		}

		private void report_Close(object sender, EventArgs e)
		{
			Close();
		}

		private void _recoveryProcessor_Finish(object sender, FinishRecoverEventArgs args)
		{
			// Finish may arrive on another thread, so the handler re-invokes itself on the UI
			// thread and returns, keeping the body to a single run on that thread.
			if (InvokeRequired)
			{
				FinishRecoverHandler method = new FinishRecoverHandler(_recoveryProcessor_Finish);
				Invoke(method, new object[] { sender, args });
				return;
			}

			_recoverInProgress = false;
			TitleText = SR.RecoverProgress.FinishTitle;
			
			// The report view is told whether the run was aborted, and its Close event closes this
			// whole form.
			frmReport form = new frmReport(_report, args.Result == RecoverResult.Aborted);
			form.Close += new EventHandler(report_Close);
			// The report is added and filled in before the progress control is removed, so the
			// window is never left empty.
			Controls.Add(form);
			form.Dock = DockStyle.Fill;
			Controls.Remove(ucRecoverProgress);
		}

		/// <summary>
		/// Unlike Finish, these handlers do not marshal to the UI thread and only update _report.
		/// </summary>
		private void _recoveryProcessor_RecoveryItemSuccess(object sender, RecoveryItemEventArgs args)
		{
			_report.AddRecoveredFile(args.FileName);
		}

		private void _recoveryProcessor_RecoveryError(object sender, RecoveryErrorEventArgs args)
		{
			_report.AddNotRecoveredFile(args.FileName, args.Message);
		}

		private void RecoverProgressForm_Closed(object sender, System.EventArgs e)
		{
			// Removal works with fresh delegate instances because delegates compare equal by
			// target and method.
			_recoveryProcessor.RecoveryItemSuccess -= new RecoveryItemHandler(_recoveryProcessor_RecoveryItemSuccess);
			_recoveryProcessor.RecoveryError -= new RecoveryErrorHandler(_recoveryProcessor_RecoveryError);
			_recoveryProcessor.Finish -= new FinishRecoverHandler(_recoveryProcessor_Finish);

		}
	}
}
