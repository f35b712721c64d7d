/*
 * A WinForms control that shows the live state of a recovery run driven by a RecoveryProcessor:
 * the file and version being handled, the current operation and byte progress, counts of recovered
 * and failed files, and an overall progress bar that is also shown as a percentage in the parent
 * form's title. The constructor subscribes to four processor events, and each handler re-invokes
 * itself on the UI thread before touching controls. The item-start handler stores the item's
 * expected size, which the progress handler uses when a progress event carries no byte total. The
 * Pause and Cancel buttons call the processor's Pause, Resume and Stop, and _pause records a user
 * pause so that Cancel can leave it in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalnoNo.Domain;
using DorbeVex.Client.Library.UI;
using VALSAFENControls = DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.Recovery
{
	public class RecoverProgress : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblFileDownLoadingName;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Label lblFileDownLoadingNameText;
		private System.Windows.Forms.Label lblProgressText;
		private System.Windows.Forms.Label lblFilesProcessed;
		private System.Windows.Forms.Label lblOperationText;
		private System.Windows.Forms.Label lblOriginalFileText;
		private System.Windows.Forms.Label lblOperation;
		private System.Windows.Forms.Label lblOriginalFile;
		private System.Windows.Forms.Button btnPause;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblRecovered;
		private System.Windows.Forms.Label lblTotal;
		private System.Windows.Forms.Panel pnlBottom;
		private VALSAFENControls.ColorProgress ucColorProgress;
		private System.Windows.Forms.Label lblError;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		// attributes
		private RecoveryProcessor _recoveryProcessor = null;
		/// <summary>
		/// True while the user has paused the run with the button. Cancel reads it to decide
		/// whether to resume after the user answers No.
		/// </summary>
		private bool _pause = false;
		/// <summary>
		/// Size taken from the last item-start event. -1 means unknown, and the progress handler
		/// falls back to it only when the event's own ByteTotal is -1.
		/// </summary>
		private long _expectSize = -1;

		/// <summary>
		/// Both counters start at zero to match the labels set in the constructor. They are only
		/// incremented, in the success and error handlers.
		/// </summary>
		private int _countSuccess = 0;
		private int _countError = 0;

		public RecoverProgress(RecoveryProcessor recoveryProcessor)
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			this.InitializeComponent();

			this.btnPause.Text = SR.RecoverProgress.Pause;
			// The total is read once, from FilesList.Count at construction. Nothing here updates
			// it later.
			this.lblTotal.Text = string.Format(SR.RecoverProgress.TotalFiles, recoveryProcessor.FilesList.Count);
			this.lblRecovered.Text = string.Format(SR.RecoverProgress.RecoveredFiles, 0);
			this.lblError.Text = string.Format(SR.RecoverProgress.ErrorFiles, 0);

			_recoveryProcessor = recoveryProcessor;

			// These events may be raised off the UI thread, so each handler checks InvokeRequired
			// and marshals itself before updating controls.
			_recoveryProcessor.RecoveryItemStart += new RecoveryItemHandler(_recoveryProcessor_RecoveryItemStart);
			_recoveryProcessor.RecoveryProgress += new RecoveryProgressHandler(_recoveryProcessor_RecoveryProgress);
			_recoveryProcessor.RecoveryItemSuccess += new RecoveryItemHandler(_recoveryProcessor_RecoveryItemSuccess);
			_recoveryProcessor.RecoveryError += new RecoveryErrorHandler(_recoveryProcessor_RecoveryError);

		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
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

		#region Code généré par le Concepteur Windows Forms
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RecoverProgress));
			this.lblFileDownLoadingName = new System.Windows.Forms.Label();
			this.lblProgress = new System.Windows.Forms.Label();
			this.lblFileDownLoadingNameText = new System.Windows.Forms.Label();
			this.lblProgressText = new System.Windows.Forms.Label();
			this.lblFilesProcessed = new System.Windows.Forms.Label();
			this.lblOperationText = new System.Windows.Forms.Label();
			this.lblOriginalFileText = new System.Windows.Forms.Label();
			this.lblOperation = new System.Windows.Forms.Label();
			this.lblOriginalFile = new System.Windows.Forms.Label();
			this.btnPause = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblRecovered = new System.Windows.Forms.Label();
			this.lblTotal = new System.Windows.Forms.Label();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.lblError = new System.Windows.Forms.Label();
			this.ucColorProgress = new VALSAFENControls.ColorProgress();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblFileDownLoadingName
			// 
			this.lblFileDownLoadingName.AccessibleDescription = resources.GetString("lblFileDownLoadingName.AccessibleDescription");
			this.lblFileDownLoadingName.AccessibleName = resources.GetString("lblFileDownLoadingName.AccessibleName");
			this.lblFileDownLoadingName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblFileDownLoadingName.Anchor")));
			this.lblFileDownLoadingName.AutoSize = ((bool)(resources.GetObject("lblFileDownLoadingName.AutoSize")));
			this.lblFileDownLoadingName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblFileDownLoadingName.Dock")));
			this.lblFileDownLoadingName.Enabled = ((bool)(resources.GetObject("lblFileDownLoadingName.Enabled")));
			this.lblFileDownLoadingName.Font = ((System.Drawing.Font)(resources.GetObject("lblFileDownLoadingName.Font")));
			this.lblFileDownLoadingName.Image = ((System.Drawing.Image)(resources.GetObject("lblFileDownLoadingName.Image")));
			this.lblFileDownLoadingName.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFileDownLoadingName.ImageAlign")));
			this.lblFileDownLoadingName.ImageIndex = ((int)(resources.GetObject("lblFileDownLoadingName.ImageIndex")));
			this.lblFileDownLoadingName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblFileDownLoadingName.ImeMode")));
			this.lblFileDownLoadingName.Location = ((System.Drawing.Point)(resources.GetObject("lblFileDownLoadingName.Location")));
			this.lblFileDownLoadingName.Name = "lblFileDownLoadingName";
			this.lblFileDownLoadingName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblFileDownLoadingName.RightToLeft")));
			this.lblFileDownLoadingName.Size = ((System.Drawing.Size)(resources.GetObject("lblFileDownLoadingName.Size")));
			this.lblFileDownLoadingName.TabIndex = ((int)(resources.GetObject("lblFileDownLoadingName.TabIndex")));
			this.lblFileDownLoadingName.Text = resources.GetString("lblFileDownLoadingName.Text");
			this.lblFileDownLoadingName.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFileDownLoadingName.TextAlign")));
			this.lblFileDownLoadingName.Visible = ((bool)(resources.GetObject("lblFileDownLoadingName.Visible")));
			// 
			// lblProgress
			// 
			this.lblProgress.AccessibleDescription = resources.GetString("lblProgress.AccessibleDescription");
			this.lblProgress.AccessibleName = resources.GetString("lblProgress.AccessibleName");
			this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblProgress.Anchor")));
			this.lblProgress.AutoSize = ((bool)(resources.GetObject("lblProgress.AutoSize")));
			this.lblProgress.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblProgress.Dock")));
			this.lblProgress.Enabled = ((bool)(resources.GetObject("lblProgress.Enabled")));
			this.lblProgress.Font = ((System.Drawing.Font)(resources.GetObject("lblProgress.Font")));
			this.lblProgress.Image = ((System.Drawing.Image)(resources.GetObject("lblProgress.Image")));
			this.lblProgress.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProgress.ImageAlign")));
			this.lblProgress.ImageIndex = ((int)(resources.GetObject("lblProgress.ImageIndex")));
			this.lblProgress.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblProgress.ImeMode")));
			this.lblProgress.Location = ((System.Drawing.Point)(resources.GetObject("lblProgress.Location")));
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblProgress.RightToLeft")));
			this.lblProgress.Size = ((System.Drawing.Size)(resources.GetObject("lblProgress.Size")));
			this.lblProgress.TabIndex = ((int)(resources.GetObject("lblProgress.TabIndex")));
			this.lblProgress.Text = resources.GetString("lblProgress.Text");
			this.lblProgress.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProgress.TextAlign")));
			this.lblProgress.Visible = ((bool)(resources.GetObject("lblProgress.Visible")));
			// 
			// lblFileDownLoadingNameText
			// 
			this.lblFileDownLoadingNameText.AccessibleDescription = resources.GetString("lblFileDownLoadingNameText.AccessibleDescription");
			this.lblFileDownLoadingNameText.AccessibleName = resources.GetString("lblFileDownLoadingNameText.AccessibleName");
			this.lblFileDownLoadingNameText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblFileDownLoadingNameText.Anchor")));
			this.lblFileDownLoadingNameText.AutoSize = ((bool)(resources.GetObject("lblFileDownLoadingNameText.AutoSize")));
			this.lblFileDownLoadingNameText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFileDownLoadingNameText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblFileDownLoadingNameText.Dock")));
			this.lblFileDownLoadingNameText.Enabled = ((bool)(resources.GetObject("lblFileDownLoadingNameText.Enabled")));
			this.lblFileDownLoadingNameText.Font = ((System.Drawing.Font)(resources.GetObject("lblFileDownLoadingNameText.Font")));
			this.lblFileDownLoadingNameText.Image = ((System.Drawing.Image)(resources.GetObject("lblFileDownLoadingNameText.Image")));
			this.lblFileDownLoadingNameText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFileDownLoadingNameText.ImageAlign")));
			this.lblFileDownLoadingNameText.ImageIndex = ((int)(resources.GetObject("lblFileDownLoadingNameText.ImageIndex")));
			this.lblFileDownLoadingNameText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblFileDownLoadingNameText.ImeMode")));
			this.lblFileDownLoadingNameText.Location = ((System.Drawing.Point)(resources.GetObject("lblFileDownLoadingNameText.Location")));
			this.lblFileDownLoadingNameText.Name = "lblFileDownLoadingNameText";
			this.lblFileDownLoadingNameText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblFileDownLoadingNameText.RightToLeft")));
			this.lblFileDownLoadingNameText.Size = ((System.Drawing.Size)(resources.GetObject("lblFileDownLoadingNameText.Size")));
			this.lblFileDownLoadingNameText.TabIndex = ((int)(resources.GetObject("lblFileDownLoadingNameText.TabIndex")));
			this.lblFileDownLoadingNameText.Text = resources.GetString("lblFileDownLoadingNameText.Text");
			this.lblFileDownLoadingNameText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFileDownLoadingNameText.TextAlign")));
			this.lblFileDownLoadingNameText.Visible = ((bool)(resources.GetObject("lblFileDownLoadingNameText.Visible")));
			// 
			// lblProgressText
			// 
			this.lblProgressText.AccessibleDescription = resources.GetString("lblProgressText.AccessibleDescription");
			this.lblProgressText.AccessibleName = resources.GetString("lblProgressText.AccessibleName");
			this.lblProgressText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblProgressText.Anchor")));
			this.lblProgressText.AutoSize = ((bool)(resources.GetObject("lblProgressText.AutoSize")));
			this.lblProgressText.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.lblProgressText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblProgressText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblProgressText.Dock")));
			this.lblProgressText.Enabled = ((bool)(resources.GetObject("lblProgressText.Enabled")));
			this.lblProgressText.Font = ((System.Drawing.Font)(resources.GetObject("lblProgressText.Font")));
			this.lblProgressText.ForeColor = System.Drawing.SystemColors.MenuText;
			this.lblProgressText.Image = ((System.Drawing.Image)(resources.GetObject("lblProgressText.Image")));
			this.lblProgressText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProgressText.ImageAlign")));
			this.lblProgressText.ImageIndex = ((int)(resources.GetObject("lblProgressText.ImageIndex")));
			this.lblProgressText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblProgressText.ImeMode")));
			this.lblProgressText.Location = ((System.Drawing.Point)(resources.GetObject("lblProgressText.Location")));
			this.lblProgressText.Name = "lblProgressText";
			this.lblProgressText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblProgressText.RightToLeft")));
			this.lblProgressText.Size = ((System.Drawing.Size)(resources.GetObject("lblProgressText.Size")));
			this.lblProgressText.TabIndex = ((int)(resources.GetObject("lblProgressText.TabIndex")));
			this.lblProgressText.Text = resources.GetString("lblProgressText.Text");
			this.lblProgressText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProgressText.TextAlign")));
			this.lblProgressText.Visible = ((bool)(resources.GetObject("lblProgressText.Visible")));
			// 
			// lblFilesProcessed
			// 
			this.lblFilesProcessed.AccessibleDescription = resources.GetString("lblFilesProcessed.AccessibleDescription");
			this.lblFilesProcessed.AccessibleName = resources.GetString("lblFilesProcessed.AccessibleName");
			this.lblFilesProcessed.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblFilesProcessed.Anchor")));
			this.lblFilesProcessed.AutoSize = ((bool)(resources.GetObject("lblFilesProcessed.AutoSize")));
			this.lblFilesProcessed.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblFilesProcessed.Dock")));
			this.lblFilesProcessed.Enabled = ((bool)(resources.GetObject("lblFilesProcessed.Enabled")));
			this.lblFilesProcessed.Font = ((System.Drawing.Font)(resources.GetObject("lblFilesProcessed.Font")));
			this.lblFilesProcessed.Image = ((System.Drawing.Image)(resources.GetObject("lblFilesProcessed.Image")));
			this.lblFilesProcessed.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFilesProcessed.ImageAlign")));
			this.lblFilesProcessed.ImageIndex = ((int)(resources.GetObject("lblFilesProcessed.ImageIndex")));
			this.lblFilesProcessed.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblFilesProcessed.ImeMode")));
			this.lblFilesProcessed.Location = ((System.Drawing.Point)(resources.GetObject("lblFilesProcessed.Location")));
			this.lblFilesProcessed.Name = "lblFilesProcessed";
			this.lblFilesProcessed.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblFilesProcessed.RightToLeft")));
			this.lblFilesProcessed.Size = ((System.Drawing.Size)(resources.GetObject("lblFilesProcessed.Size")));
			this.lblFilesProcessed.TabIndex = ((int)(resources.GetObject("lblFilesProcessed.TabIndex")));
			this.lblFilesProcessed.Text = resources.GetString("lblFilesProcessed.Text");
			this.lblFilesProcessed.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFilesProcessed.TextAlign")));
			this.lblFilesProcessed.Visible = ((bool)(resources.GetObject("lblFilesProcessed.Visible")));
			// 
			// lblOperationText
			// 
			this.lblOperationText.AccessibleDescription = resources.GetString("lblOperationText.AccessibleDescription");
			this.lblOperationText.AccessibleName = resources.GetString("lblOperationText.AccessibleName");
			this.lblOperationText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblOperationText.Anchor")));
			this.lblOperationText.AutoSize = ((bool)(resources.GetObject("lblOperationText.AutoSize")));
			this.lblOperationText.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.lblOperationText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblOperationText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblOperationText.Dock")));
			this.lblOperationText.Enabled = ((bool)(resources.GetObject("lblOperationText.Enabled")));
			this.lblOperationText.Font = ((System.Drawing.Font)(resources.GetObject("lblOperationText.Font")));
			this.lblOperationText.ForeColor = System.Drawing.Color.Navy;
			this.lblOperationText.Image = ((System.Drawing.Image)(resources.GetObject("lblOperationText.Image")));
			this.lblOperationText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOperationText.ImageAlign")));
			this.lblOperationText.ImageIndex = ((int)(resources.GetObject("lblOperationText.ImageIndex")));
			this.lblOperationText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblOperationText.ImeMode")));
			this.lblOperationText.Location = ((System.Drawing.Point)(resources.GetObject("lblOperationText.Location")));
			this.lblOperationText.Name = "lblOperationText";
			this.lblOperationText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblOperationText.RightToLeft")));
			this.lblOperationText.Size = ((System.Drawing.Size)(resources.GetObject("lblOperationText.Size")));
			this.lblOperationText.TabIndex = ((int)(resources.GetObject("lblOperationText.TabIndex")));
			this.lblOperationText.Text = resources.GetString("lblOperationText.Text");
			this.lblOperationText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOperationText.TextAlign")));
			this.lblOperationText.Visible = ((bool)(resources.GetObject("lblOperationText.Visible")));
			// 
			// lblOriginalFileText
			// 
			this.lblOriginalFileText.AccessibleDescription = resources.GetString("lblOriginalFileText.AccessibleDescription");
			this.lblOriginalFileText.AccessibleName = resources.GetString("lblOriginalFileText.AccessibleName");
			this.lblOriginalFileText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblOriginalFileText.Anchor")));
			this.lblOriginalFileText.AutoSize = ((bool)(resources.GetObject("lblOriginalFileText.AutoSize")));
			this.lblOriginalFileText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblOriginalFileText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblOriginalFileText.Dock")));
			this.lblOriginalFileText.Enabled = ((bool)(resources.GetObject("lblOriginalFileText.Enabled")));
			this.lblOriginalFileText.Font = ((System.Drawing.Font)(resources.GetObject("lblOriginalFileText.Font")));
			this.lblOriginalFileText.ForeColor = System.Drawing.Color.DarkRed;
			this.lblOriginalFileText.Image = ((System.Drawing.Image)(resources.GetObject("lblOriginalFileText.Image")));
			this.lblOriginalFileText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalFileText.ImageAlign")));
			this.lblOriginalFileText.ImageIndex = ((int)(resources.GetObject("lblOriginalFileText.ImageIndex")));
			this.lblOriginalFileText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblOriginalFileText.ImeMode")));
			this.lblOriginalFileText.Location = ((System.Drawing.Point)(resources.GetObject("lblOriginalFileText.Location")));
			this.lblOriginalFileText.Name = "lblOriginalFileText";
			this.lblOriginalFileText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblOriginalFileText.RightToLeft")));
			this.lblOriginalFileText.Size = ((System.Drawing.Size)(resources.GetObject("lblOriginalFileText.Size")));
			this.lblOriginalFileText.TabIndex = ((int)(resources.GetObject("lblOriginalFileText.TabIndex")));
			this.lblOriginalFileText.Text = resources.GetString("lblOriginalFileText.Text");
			this.lblOriginalFileText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalFileText.TextAlign")));
			this.lblOriginalFileText.Visible = ((bool)(resources.GetObject("lblOriginalFileText.Visible")));
			// 
			// lblOperation
			// 
			this.lblOperation.AccessibleDescription = resources.GetString("lblOperation.AccessibleDescription");
			this.lblOperation.AccessibleName = resources.GetString("lblOperation.AccessibleName");
			this.lblOperation.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblOperation.Anchor")));
			this.lblOperation.AutoSize = ((bool)(resources.GetObject("lblOperation.AutoSize")));
			this.lblOperation.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblOperation.Dock")));
			this.lblOperation.Enabled = ((bool)(resources.GetObject("lblOperation.Enabled")));
			this.lblOperation.Font = ((System.Drawing.Font)(resources.GetObject("lblOperation.Font")));
			this.lblOperation.Image = ((System.Drawing.Image)(resources.GetObject("lblOperation.Image")));
			this.lblOperation.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOperation.ImageAlign")));
			this.lblOperation.ImageIndex = ((int)(resources.GetObject("lblOperation.ImageIndex")));
			this.lblOperation.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblOperation.ImeMode")));
			this.lblOperation.Location = ((System.Drawing.Point)(resources.GetObject("lblOperation.Location")));
			this.lblOperation.Name = "lblOperation";
			this.lblOperation.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblOperation.RightToLeft")));
			this.lblOperation.Size = ((System.Drawing.Size)(resources.GetObject("lblOperation.Size")));
			this.lblOperation.TabIndex = ((int)(resources.GetObject("lblOperation.TabIndex")));
			this.lblOperation.Text = resources.GetString("lblOperation.Text");
			this.lblOperation.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOperation.TextAlign")));
			this.lblOperation.Visible = ((bool)(resources.GetObject("lblOperation.Visible")));
			// 
			// lblOriginalFile
			// 
			this.lblOriginalFile.AccessibleDescription = resources.GetString("lblOriginalFile.AccessibleDescription");
			this.lblOriginalFile.AccessibleName = resources.GetString("lblOriginalFile.AccessibleName");
			this.lblOriginalFile.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblOriginalFile.Anchor")));
			this.lblOriginalFile.AutoSize = ((bool)(resources.GetObject("lblOriginalFile.AutoSize")));
			this.lblOriginalFile.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblOriginalFile.Dock")));
			this.lblOriginalFile.Enabled = ((bool)(resources.GetObject("lblOriginalFile.Enabled")));
			this.lblOriginalFile.Font = ((System.Drawing.Font)(resources.GetObject("lblOriginalFile.Font")));
			this.lblOriginalFile.Image = ((System.Drawing.Image)(resources.GetObject("lblOriginalFile.Image")));
			this.lblOriginalFile.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalFile.ImageAlign")));
			this.lblOriginalFile.ImageIndex = ((int)(resources.GetObject("lblOriginalFile.ImageIndex")));
			this.lblOriginalFile.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblOriginalFile.ImeMode")));
			this.lblOriginalFile.Location = ((System.Drawing.Point)(resources.GetObject("lblOriginalFile.Location")));
			this.lblOriginalFile.Name = "lblOriginalFile";
			this.lblOriginalFile.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblOriginalFile.RightToLeft")));
			this.lblOriginalFile.Size = ((System.Drawing.Size)(resources.GetObject("lblOriginalFile.Size")));
			this.lblOriginalFile.TabIndex = ((int)(resources.GetObject("lblOriginalFile.TabIndex")));
			this.lblOriginalFile.Text = resources.GetString("lblOriginalFile.Text");
			this.lblOriginalFile.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalFile.TextAlign")));
			this.lblOriginalFile.Visible = ((bool)(resources.GetObject("lblOriginalFile.Visible")));
			// 
			// btnPause
			// 
			this.btnPause.AccessibleDescription = resources.GetString("btnPause.AccessibleDescription");
			this.btnPause.AccessibleName = resources.GetString("btnPause.AccessibleName");
			this.btnPause.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnPause.Anchor")));
			this.btnPause.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.btnPause.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPause.BackgroundImage")));
			this.btnPause.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnPause.Dock")));
			this.btnPause.Enabled = ((bool)(resources.GetObject("btnPause.Enabled")));
			this.btnPause.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnPause.FlatStyle")));
			this.btnPause.Font = ((System.Drawing.Font)(resources.GetObject("btnPause.Font")));
			this.btnPause.Image = ((System.Drawing.Image)(resources.GetObject("btnPause.Image")));
			this.btnPause.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnPause.ImageAlign")));
			this.btnPause.ImageIndex = ((int)(resources.GetObject("btnPause.ImageIndex")));
			this.btnPause.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnPause.ImeMode")));
			this.btnPause.Location = ((System.Drawing.Point)(resources.GetObject("btnPause.Location")));
			this.btnPause.Name = "btnPause";
			this.btnPause.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnPause.RightToLeft")));
			this.btnPause.Size = ((System.Drawing.Size)(resources.GetObject("btnPause.Size")));
			this.btnPause.TabIndex = ((int)(resources.GetObject("btnPause.TabIndex")));
			this.btnPause.Text = resources.GetString("btnPause.Text");
			this.btnPause.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnPause.TextAlign")));
			this.btnPause.Visible = ((bool)(resources.GetObject("btnPause.Visible")));
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = resources.GetString("btnCancel.AccessibleDescription");
			this.btnCancel.AccessibleName = resources.GetString("btnCancel.AccessibleName");
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnCancel.Anchor")));
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(213)), ((System.Byte)(223)), ((System.Byte)(248)));
			this.btnCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCancel.BackgroundImage")));
			this.btnCancel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnCancel.Dock")));
			this.btnCancel.Enabled = ((bool)(resources.GetObject("btnCancel.Enabled")));
			this.btnCancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnCancel.FlatStyle")));
			this.btnCancel.Font = ((System.Drawing.Font)(resources.GetObject("btnCancel.Font")));
			this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
			this.btnCancel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnCancel.ImageAlign")));
			this.btnCancel.ImageIndex = ((int)(resources.GetObject("btnCancel.ImageIndex")));
			this.btnCancel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnCancel.ImeMode")));
			this.btnCancel.Location = ((System.Drawing.Point)(resources.GetObject("btnCancel.Location")));
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnCancel.RightToLeft")));
			this.btnCancel.Size = ((System.Drawing.Size)(resources.GetObject("btnCancel.Size")));
			this.btnCancel.TabIndex = ((int)(resources.GetObject("btnCancel.TabIndex")));
			this.btnCancel.Text = resources.GetString("btnCancel.Text");
			this.btnCancel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnCancel.TextAlign")));
			this.btnCancel.Visible = ((bool)(resources.GetObject("btnCancel.Visible")));
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblRecovered
			// 
			this.lblRecovered.AccessibleDescription = resources.GetString("lblRecovered.AccessibleDescription");
			this.lblRecovered.AccessibleName = resources.GetString("lblRecovered.AccessibleName");
			this.lblRecovered.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblRecovered.Anchor")));
			this.lblRecovered.AutoSize = ((bool)(resources.GetObject("lblRecovered.AutoSize")));
			this.lblRecovered.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblRecovered.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblRecovered.Dock")));
			this.lblRecovered.Enabled = ((bool)(resources.GetObject("lblRecovered.Enabled")));
			this.lblRecovered.Font = ((System.Drawing.Font)(resources.GetObject("lblRecovered.Font")));
			this.lblRecovered.Image = ((System.Drawing.Image)(resources.GetObject("lblRecovered.Image")));
			this.lblRecovered.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecovered.ImageAlign")));
			this.lblRecovered.ImageIndex = ((int)(resources.GetObject("lblRecovered.ImageIndex")));
			this.lblRecovered.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblRecovered.ImeMode")));
			this.lblRecovered.Location = ((System.Drawing.Point)(resources.GetObject("lblRecovered.Location")));
			this.lblRecovered.Name = "lblRecovered";
			this.lblRecovered.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblRecovered.RightToLeft")));
			this.lblRecovered.Size = ((System.Drawing.Size)(resources.GetObject("lblRecovered.Size")));
			this.lblRecovered.TabIndex = ((int)(resources.GetObject("lblRecovered.TabIndex")));
			this.lblRecovered.Text = resources.GetString("lblRecovered.Text");
			this.lblRecovered.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecovered.TextAlign")));
			this.lblRecovered.Visible = ((bool)(resources.GetObject("lblRecovered.Visible")));
			// 
			// lblTotal
			// 
			this.lblTotal.AccessibleDescription = resources.GetString("lblTotal.AccessibleDescription");
			this.lblTotal.AccessibleName = resources.GetString("lblTotal.AccessibleName");
			this.lblTotal.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblTotal.Anchor")));
			this.lblTotal.AutoSize = ((bool)(resources.GetObject("lblTotal.AutoSize")));
			this.lblTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTotal.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblTotal.Dock")));
			this.lblTotal.Enabled = ((bool)(resources.GetObject("lblTotal.Enabled")));
			this.lblTotal.Font = ((System.Drawing.Font)(resources.GetObject("lblTotal.Font")));
			this.lblTotal.Image = ((System.Drawing.Image)(resources.GetObject("lblTotal.Image")));
			this.lblTotal.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblTotal.ImageAlign")));
			this.lblTotal.ImageIndex = ((int)(resources.GetObject("lblTotal.ImageIndex")));
			this.lblTotal.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblTotal.ImeMode")));
			this.lblTotal.Location = ((System.Drawing.Point)(resources.GetObject("lblTotal.Location")));
			this.lblTotal.Name = "lblTotal";
			this.lblTotal.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblTotal.RightToLeft")));
			this.lblTotal.Size = ((System.Drawing.Size)(resources.GetObject("lblTotal.Size")));
			this.lblTotal.TabIndex = ((int)(resources.GetObject("lblTotal.TabIndex")));
			this.lblTotal.Text = resources.GetString("lblTotal.Text");
			this.lblTotal.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblTotal.TextAlign")));
			this.lblTotal.Visible = ((bool)(resources.GetObject("lblTotal.Visible")));
			// 
			// pnlBottom
			// 
			this.pnlBottom.AccessibleDescription = resources.GetString("pnlBottom.AccessibleDescription");
			this.pnlBottom.AccessibleName = resources.GetString("pnlBottom.AccessibleName");
			this.pnlBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlBottom.Anchor")));
			this.pnlBottom.AutoScroll = ((bool)(resources.GetObject("pnlBottom.AutoScroll")));
			this.pnlBottom.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlBottom.AutoScrollMargin")));
			this.pnlBottom.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlBottom.AutoScrollMinSize")));
			this.pnlBottom.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlBottom.BackgroundImage")));
			this.pnlBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBottom.Controls.Add(this.lblError);
			this.pnlBottom.Controls.Add(this.lblRecovered);
			this.pnlBottom.Controls.Add(this.lblTotal);
			this.pnlBottom.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlBottom.Dock")));
			this.pnlBottom.Enabled = ((bool)(resources.GetObject("pnlBottom.Enabled")));
			this.pnlBottom.Font = ((System.Drawing.Font)(resources.GetObject("pnlBottom.Font")));
			this.pnlBottom.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlBottom.ImeMode")));
			this.pnlBottom.Location = ((System.Drawing.Point)(resources.GetObject("pnlBottom.Location")));
			this.pnlBottom.Name = "pnlBottom";
			this.pnlBottom.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlBottom.RightToLeft")));
			this.pnlBottom.Size = ((System.Drawing.Size)(resources.GetObject("pnlBottom.Size")));
			this.pnlBottom.TabIndex = ((int)(resources.GetObject("pnlBottom.TabIndex")));
			this.pnlBottom.Text = resources.GetString("pnlBottom.Text");
			this.pnlBottom.Visible = ((bool)(resources.GetObject("pnlBottom.Visible")));
			// 
			// lblError
			// 
			this.lblError.AccessibleDescription = resources.GetString("lblError.AccessibleDescription");
			this.lblError.AccessibleName = resources.GetString("lblError.AccessibleName");
			this.lblError.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblError.Anchor")));
			this.lblError.AutoSize = ((bool)(resources.GetObject("lblError.AutoSize")));
			this.lblError.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblError.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblError.Dock")));
			this.lblError.Enabled = ((bool)(resources.GetObject("lblError.Enabled")));
			this.lblError.Font = ((System.Drawing.Font)(resources.GetObject("lblError.Font")));
			this.lblError.Image = ((System.Drawing.Image)(resources.GetObject("lblError.Image")));
			this.lblError.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblError.ImageAlign")));
			this.lblError.ImageIndex = ((int)(resources.GetObject("lblError.ImageIndex")));
			this.lblError.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblError.ImeMode")));
			this.lblError.Location = ((System.Drawing.Point)(resources.GetObject("lblError.Location")));
			this.lblError.Name = "lblError";
			this.lblError.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblError.RightToLeft")));
			this.lblError.Size = ((System.Drawing.Size)(resources.GetObject("lblError.Size")));
			this.lblError.TabIndex = ((int)(resources.GetObject("lblError.TabIndex")));
			this.lblError.Text = resources.GetString("lblError.Text");
			this.lblError.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblError.TextAlign")));
			this.lblError.Visible = ((bool)(resources.GetObject("lblError.Visible")));
			// 
			// ucColorProgress
			// 
			this.ucColorProgress.AccessibleDescription = resources.GetString("ucColorProgress.AccessibleDescription");
			this.ucColorProgress.AccessibleName = resources.GetString("ucColorProgress.AccessibleName");
			this.ucColorProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ucColorProgress.Anchor")));
			this.ucColorProgress.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.ucColorProgress.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucColorProgress.BackgroundImage")));
			this.ucColorProgress.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ucColorProgress.Dock")));
			this.ucColorProgress.Enabled = ((bool)(resources.GetObject("ucColorProgress.Enabled")));
			this.ucColorProgress.Font = ((System.Drawing.Font)(resources.GetObject("ucColorProgress.Font")));
			this.ucColorProgress.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ucColorProgress.ImeMode")));
			this.ucColorProgress.Location = ((System.Drawing.Point)(resources.GetObject("ucColorProgress.Location")));
			this.ucColorProgress.Maximum = ((long)(100));
			this.ucColorProgress.Minimum = ((long)(0));
			this.ucColorProgress.Name = "ucColorProgress";
			this.ucColorProgress.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ucColorProgress.RightToLeft")));
			this.ucColorProgress.Size = ((System.Drawing.Size)(resources.GetObject("ucColorProgress.Size")));
			this.ucColorProgress.TabIndex = ((int)(resources.GetObject("ucColorProgress.TabIndex")));
			this.ucColorProgress.Text = resources.GetString("ucColorProgress.Text");
			this.ucColorProgress.Value = ((long)(0));
			this.ucColorProgress.Visible = ((bool)(resources.GetObject("ucColorProgress.Visible")));
			// 
			// RecoverProgress
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.ucColorProgress);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.lblOperationText);
			this.Controls.Add(this.lblOriginalFileText);
			this.Controls.Add(this.lblOperation);
			this.Controls.Add(this.lblOriginalFile);
			this.Controls.Add(this.lblFilesProcessed);
			this.Controls.Add(this.lblProgressText);
			this.Controls.Add(this.lblFileDownLoadingNameText);
			this.Controls.Add(this.pnlBottom);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.lblFileDownLoadingName);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "RecoverProgress";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
			
		/// <summary>
		/// The style flags must be set before BackColor. WinForms rejects a back colour with alpha
		/// below 255 unless SupportsTransparentBackColor is enabled, and this colour has alpha 0.
		/// </summary>
		public void SetTransparent()
		{
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.FromArgb(0,0,0,0);
		}

		#region Handlers

		#region Cancel processing
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Both buttons are disabled only when the user confirmed the abort. On No, they stay
			// usable.
			if (this.Cancel())
			{
				this.btnCancel.Enabled = false;
				this.btnPause.Enabled = false;
			}
		}

		public bool Cancel()
		{
			// Processing is paused while the confirmation dialog is open. Answering No resumes it
			// unless the user had paused it, so the dialog never leaves the run paused by itself.
			this._recoveryProcessor.Pause();

			if (ElriVia.Show((ContainerControl)this, SR.RecoverProgress.Question_Abort, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{

				// Stop is reached only on Yes, after the Pause call above, so the run is halted
				// while already paused.
				this._recoveryProcessor.Stop();
				return true;
			}
			else
			{
				if (!this._pause)
				{
					this._recoveryProcessor.Resume();
				}
				return false;
			}
		}
		#endregion

		#region Pause processing
		private void btnPause_Click(object sender, System.EventArgs e)
		{
			// Toggles between the two states. The button caption always names the action the next
			// click will perform.
			if (this._pause)
			{
				this._pause = false;
				this._recoveryProcessor.Resume();
				this.btnPause.Text = SR.RecoverProgress.Pause;
			}
			else
			{
				this._pause = true;
				this._recoveryProcessor.Pause();
				this.btnPause.Text = SR.RecoverProgress.Resume;
			}

		}
		#endregion
		
		#region processing over files

		private void _recoveryProcessor_RecoveryProgress(object sender, RecoveryProgressEventArgs args)
		{
			// Invoke runs the same handler with the same arguments on the UI thread and blocks the
			// raising thread until it returns.
			if (InvokeRequired)
			{
				RecoveryProgressHandler handler = new RecoveryProgressHandler(_recoveryProcessor_RecoveryProgress);
				Invoke(handler, new object[]{sender, args});
			}
			else
			{

				// Example: ByteTotal is -1 and the item-start Size was 5242880. Then total becomes
				// 5242880 and is shown as 5120 (total / 1024). If both are -1, the WithoutTotal
				// format is used instead.
				long total = args.ByteTotal;
				if (total == -1)
					total = this._expectSize;

				switch (args.Step)
				{
					case RecoveryProgressStep.DownloadItem :
						this.lblOperationText.Text = SR.RecoverProgress.DownloadOperation;

						// Only the download and uncompress steps show byte counts. The other steps
						// show fixed texts.
						if (total == -1)
							this.lblProgressText.Text = string.Format(SR.RecoverProgress.DownloadProgressWithoutTotal, FileInfoService.SizeOfFile(args.ByteProcessed, FileInfoService.DescSize.None));
						else
							this.lblProgressText.Text = string.Format(SR.RecoverProgress.DownloadProgress, FileInfoService.SizeOfFile(args.ByteProcessed, FileInfoService.DescSize.None), total / 1024);
						break;
					case RecoveryProgressStep.UncompressItem :
						this.lblOperationText.Text = SR.RecoverProgress.UncompressOperation;

						if (total == -1)
							this.lblProgressText.Text = string.Format(SR.RecoverProgress.UncompressProgressWithoutTotal, FileInfoService.SizeOfFile(args.ByteProcessed, FileInfoService.DescSize.None));
						else
							this.lblProgressText.Text = string.Format(SR.RecoverProgress.UncompressProgress, FileInfoService.SizeOfFile(args.ByteProcessed, FileInfoService.DescSize.None), total / 1024);
						break;
					case RecoveryProgressStep.DecryptItem :
						this.lblOperationText.Text = SR.RecoverProgress.DecryptOperation;
						this.lblProgressText.Text = SR.RecoverProgress.DecryptProgress;
						break;
					case RecoveryProgressStep.MergingBaseIncrementItem :
						this.lblOperationText.Text = SR.RecoverProgress.MergingOperation;
						this.lblProgressText.Text = SR.RecoverProgress.MergingProgress;
						break;
					case RecoveryProgressStep.ReplaceItem :
						this.lblOperationText.Text = SR.RecoverProgress.ReplaceOperation;
						this.lblProgressText.Text = SR.RecoverProgress.ReplaceProgress;
						break;
					case RecoveryProgressStep.WorkWS :
						this.lblOperationText.Text = SR.RecoverProgress.WorkWSOperation;
						this.lblProgressText.Text = SR.RecoverProgress.WorkWSProgress;
						break;
					// Unrecognised steps clear both labels rather than leaving the previous
					// operation's text displayed.
					default :
						this.lblOperationText.Text = string.Empty;
						this.lblProgressText.Text = string.Empty;
					break;
				}
			}
		}
		
		/// <summary>
		/// Maximum is reset from ItemTotal on every call, and Value is clamped to it. Example:
		/// ItemTotal 8 and ItemProcessed 3 give 3 / 8 = 0.375, which the "p" format renders as a
		/// percentage such as 37.50 % (the exact form depends on the culture).
		/// </summary>
		private void RefreshProgressBar(RecoveryItemEventArgs args)
		{
			this.ucColorProgress.Maximum = args.ItemTotal;
			this.ucColorProgress.Value = Math.Min(this.ucColorProgress.Maximum, args.ItemProcessed);

			string pourcentage = ((double)this.ucColorProgress.Value / (double)this.ucColorProgress.Maximum).ToString("p");
			this.ParentForm.Text = string.Format(SR.RecoverProgress.ProcessedTitle, pourcentage);
		}

		private void _recoveryProcessor_RecoveryItemStart(object sender, RecoveryItemEventArgs args)
		{
			if (InvokeRequired)
			{
				RecoveryItemHandler handler = new RecoveryItemHandler(_recoveryProcessor_RecoveryItemStart);
				Invoke(handler, new object[]{sender, args});
			}
			else
			{
				// A null file name clears both file labels instead of formatting a null name into
				// the version text.
				if (args.FileName != null)
				{
					this.lblOriginalFileText.Text = args.FileName;
					this.lblFileDownLoadingNameText.Text = string.Format(SR.RecoverProgress.VersionFormat, args.FileName, args.Version);
				}
				else
				{
					this.lblOriginalFileText.Text = string.Empty;
					this.lblFileDownLoadingNameText.Text = string.Empty;
				}
				// The expected size is stored whether or not a file name was supplied, so later
				// progress events always use the latest item's size.
				this._expectSize = args.Size;
			}
		}

		private void _recoveryProcessor_RecoveryItemSuccess(object sender, RecoveryItemEventArgs args)
		{
			if (InvokeRequired)
			{
				RecoveryItemHandler handler = new RecoveryItemHandler(_recoveryProcessor_RecoveryItemSuccess);
				Invoke(handler, new object[]{sender, args});
			}
			else
			{
				this._countSuccess++;
				this.lblRecovered.Text = string.Format(SR.RecoverProgress.RecoveredFiles, this._countSuccess);

				RefreshProgressBar(args);
			}
		}

		private void _recoveryProcessor_RecoveryError(object sender, RecoveryErrorEventArgs args)
		{
			if (InvokeRequired)
			{
				RecoveryErrorHandler handler = new RecoveryErrorHandler(_recoveryProcessor_RecoveryError);
				Invoke(handler, new object[]{sender, args});
			}
			else
			{
				this._countError++;
				this.lblError.Text = string.Format(SR.RecoverProgress.ErrorFiles, this._countError);

				// Errors also advance the bar. The bar therefore tracks processed items, whether
				// they were recovered or failed.
				RefreshProgressBar(args);
			}
		}


		#endregion
		#endregion
	}
}
