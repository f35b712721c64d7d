/*
 * Displays the progress of a recovery run, then its outcome. The form passes the RecoveryProcessor
 * to the embedded RecoveryProgress control, which shows live status. The form's own handlers
 * record each recovered or failed file in a RecoveryReport. When the processor raises Finish, a
 * report view replaces the progress control, and the report's Close event closes the form.
 * Minimizing hides the window behind a tray icon; the Restore item or a double-click brings it
 * back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.UI.UserControls;
using DorbeVex.Common;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI {
	/// <summary>
	/// Permet d'afficher la progression de la récupération.
	/// </summary>
	public class FrmRecoverProgress : VALSAFENForm {
		private readonly RecoveryProcessor recoveryProcessor;
		/// <summary>
		/// Collects per-file results from the success and error events; its expected count is the
		/// file list size read at construction.
		/// </summary>
		private readonly Core.Recovery.RecoveryReport report;
		private NotifyIcon notIcon;
		private ContextMenu cmRestore;
		private MenuItem miRestore;
		private RecoveryProgress ucRecoveryProgress;
		private System.ComponentModel.IContainer components;

		#region State

		/// <summary>
		/// Indique le statut de récupération.
		/// </summary>
		public static bool RecoverInProgress = false;

		#endregion

		/// <summary>
		/// Créer une nouvelle instance de la classe <see cref="FrmRecoverProgress"/>.
		/// </summary>
		/// <param name="recoveryProcessor"><see cref="RecoveryProcessor"/>.</param>
		public FrmRecoverProgress(RecoveryProcessor recoveryProcessor) {
			Guard.AgainstNull(recoveryProcessor, "recoveryProcessor");

			this.recoveryProcessor = recoveryProcessor;

			// Must run before the lines below, which dereference ucRecoveryProgress and notIcon
			// that only exist after this call.
			InitializeComponent();

			ucRecoveryProgress.RecoveryProcessor = recoveryProcessor;

			report = new Core.Recovery.RecoveryReport(
				recoveryProcessor.FinalDirectory,
				recoveryProcessor.IncludePath,
				recoveryProcessor.FilesList.Count);

			Icon = ImageResource.ApplicationIcon;
			notIcon.Icon = Icon;

			// Starts the title at 0%; RecoveryProgress rewrites it with the real percentage after
			// each finished item.
			Text = string.Format(Resources.RecoverProgress_ProcessedTitle, "0%");

			this.recoveryProcessor.RecoveryItemSuccess += _recoveryProcessor_RecoveryItemSuccess;
			this.recoveryProcessor.RecoveryError += _recoveryProcessor_RecoveryError;
			this.recoveryProcessor.Finish += _recoveryProcessor_Finish;
		}

		#region Event Handlers

		/// <summary>
		/// Closing while the shared flag is set goes through Cancel, so a No answer keeps the form
		/// open and the run going.
		/// </summary>
		private void RecoverProgressForm_Closing(object sender, CancelEventArgs e) {
			if(RecoverInProgress && !ucRecoveryProgress.Cancel()) {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Only the minimized state swaps the window for the tray icon; bringing it back is left to
		/// miRestore_Click.
		/// </summary>
		private void RecoverProgressForm_Resize(object sender, EventArgs e) {
			if(WindowState == FormWindowState.Minimized) {
				notIcon.Visible = true;
				Visible = false;
			}
		}

		private void miRestore_Click(object sender, EventArgs e) {
			Visible = true;
			WindowState = FormWindowState.Normal;
			notIcon.Visible = false;
		}

		/// <summary>
		/// Gère la fermeture du compte-rendu de récupération.
		/// </summary>
		/// <param name="sender">Le <see cref="UserControls.RecoveryReport"/>.</param>
		/// <param name="e"><see cref="EventArgs"/>.</param>
		private void report_Close(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Gère la fin de récupération.
		/// </summary>
		/// <param name="sender">Le <see cref="RecoveryProcessor"/> demandeur.</param>
		/// <param name="args"><see cref="FinishRecoverEventArgs"/>.</param>
		private void _recoveryProcessor_Finish(object sender, FinishRecoverEventArgs args) {
			// Finish may be raised off the UI thread, so the handler calls itself again through
			// Invoke before touching any control.
			if(InvokeRequired) {
				FinishRecoverHandler eventHandler = _recoveryProcessor_Finish;
				Invoke(eventHandler, new object[] { sender, args });
				return;
			}

			RecoverInProgress = false;

			Text = Resources.RecoverProgress_FinishTitle;

			// Construit l'affichage du rapport d'erreurs.
			UserControls.RecoveryReport ucRecoveryReport = new UserControls.RecoveryReport(report, args.Result == RecoverResult.Aborted);
			ucRecoveryReport.Close += report_Close;

			// Charge l'affichage du rapport.
			SuspendLayout();

			// Clearing removes the progress control so the report view alone fills the client
			// area.
			Controls.Clear();
			Controls.Add(ucRecoveryReport);
			ucRecoveryReport.Dock = DockStyle.Fill;

			ResumeLayout();
		}

		/// <summary>
		/// No Invoke here because the handler only appends to the report and touches no control.
		/// </summary>
		private void _recoveryProcessor_RecoveryItemSuccess(object sender, RecoveryItemEventArgs args) {
			report.AddRecoveredFile(args.FileName);
		}

		private void _recoveryProcessor_RecoveryError(object sender, RecoveryErrorEventArgs args) {
			report.AddNotRecoveredFile(args.FileName, args.Message);
		}

		/// <summary>
		/// Detaches the handlers added in the constructor so the processor no longer calls into
		/// this closed form.
		/// </summary>
		private void RecoverProgressForm_Closed(object sender, EventArgs e) {
			recoveryProcessor.RecoveryItemSuccess -= _recoveryProcessor_RecoveryItemSuccess;
			recoveryProcessor.RecoveryError -= _recoveryProcessor_RecoveryError;
			recoveryProcessor.Finish -= _recoveryProcessor_Finish;
		}

		#endregion
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.notIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmRestore = new System.Windows.Forms.ContextMenu();
			this.miRestore = new System.Windows.Forms.MenuItem();
			this.ucRecoveryProgress = new DorbeVex.Client.Library.UI.UserControls.RecoveryProgress();
			this.SuspendLayout();
			// 
			// notIcon
			// 
			this.notIcon.ContextMenu = this.cmRestore;
			this.notIcon.DoubleClick += new System.EventHandler(this.miRestore_Click);
			// 
			// cmRestore
			// 
			this.cmRestore.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miRestore});
			// 
			// miRestore
			// 
			this.miRestore.Index = 0;
			this.miRestore.Text = "Restore";
			this.miRestore.Click += new System.EventHandler(this.miRestore_Click);
			// 
			// ucRecoveryProgress
			// 
			this.ucRecoveryProgress.BackColor = System.Drawing.Color.Transparent;
			this.ucRecoveryProgress.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucRecoveryProgress.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.ucRecoveryProgress.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ucRecoveryProgress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ucRecoveryProgress.Location = new System.Drawing.Point(0, 0);
			this.ucRecoveryProgress.Name = "ucRecoveryProgress";
			this.ucRecoveryProgress.Size = new System.Drawing.Size(499, 210);
			this.ucRecoveryProgress.TabIndex = 0;
			// 
			// FrmRecoverProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.Blended = true;
			this.ClientSize = new System.Drawing.Size(499, 210);
			this.Controls.Add(this.ucRecoveryProgress);
			this.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(364, 216);
			this.Name = "FrmRecoverProgress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RecoverProgressForm_Closing);
			this.Closed += new System.EventHandler(this.RecoverProgressForm_Closed);
			this.Resize += new System.EventHandler(this.RecoverProgressForm_Resize);
			this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
