namespace DorbeVex.Client.Library.UI.UserControls {
	partial class RecoveryProgress {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecoveryProgress));
			this.lblFileDownLoadingName = new System.Windows.Forms.Label();
			this.lblProgress = new System.Windows.Forms.Label();
			this.lblFileDownLoadingNameText = new System.Windows.Forms.Label();
			this.lblProgressText = new System.Windows.Forms.Label();
			this.lblFilesProcessed = new System.Windows.Forms.Label();
			this.lblOperationText = new System.Windows.Forms.Label();
			this.lblOriginalFileText = new System.Windows.Forms.Label();
			this.lblOperation = new System.Windows.Forms.Label();
			this.lblOriginalFile = new System.Windows.Forms.Label();
			this.lblRecovered = new System.Windows.Forms.Label();
			this.lblTotal = new System.Windows.Forms.Label();
			this.pnlBottom = new System.Windows.Forms.Panel();
			this.lblError = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new DorbeVex.Client.Library.UI.Controls.ColorButton();
			this.btnPause = new DorbeVex.Client.Library.UI.Controls.ColorButton();
			this.pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblFileDownLoadingName
			// 
			resources.ApplyResources(this.lblFileDownLoadingName, "lblFileDownLoadingName");
			this.lblFileDownLoadingName.Name = "lblFileDownLoadingName";
			// 
			// lblProgress
			// 
			resources.ApplyResources(this.lblProgress, "lblProgress");
			this.lblProgress.Name = "lblProgress";
			// 
			// lblFileDownLoadingNameText
			// 
			resources.ApplyResources(this.lblFileDownLoadingNameText, "lblFileDownLoadingNameText");
			this.lblFileDownLoadingNameText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFileDownLoadingNameText.Name = "lblFileDownLoadingNameText";
			// 
			// lblProgressText
			// 
			resources.ApplyResources(this.lblProgressText, "lblProgressText");
			this.lblProgressText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(248)))));
			this.lblProgressText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblProgressText.ForeColor = System.Drawing.SystemColors.MenuText;
			this.lblProgressText.Name = "lblProgressText";
			// 
			// lblFilesProcessed
			// 
			resources.ApplyResources(this.lblFilesProcessed, "lblFilesProcessed");
			this.lblFilesProcessed.Name = "lblFilesProcessed";
			// 
			// lblOperationText
			// 
			resources.ApplyResources(this.lblOperationText, "lblOperationText");
			this.lblOperationText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(248)))));
			this.lblOperationText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblOperationText.ForeColor = System.Drawing.Color.Navy;
			this.lblOperationText.Name = "lblOperationText";
			// 
			// lblOriginalFileText
			// 
			resources.ApplyResources(this.lblOriginalFileText, "lblOriginalFileText");
			this.lblOriginalFileText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblOriginalFileText.ForeColor = System.Drawing.Color.DarkRed;
			this.lblOriginalFileText.Name = "lblOriginalFileText";
			// 
			// lblOperation
			// 
			resources.ApplyResources(this.lblOperation, "lblOperation");
			this.lblOperation.Name = "lblOperation";
			// 
			// lblOriginalFile
			// 
			resources.ApplyResources(this.lblOriginalFile, "lblOriginalFile");
			this.lblOriginalFile.Name = "lblOriginalFile";
			// 
			// lblRecovered
			// 
			this.lblRecovered.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblRecovered, "lblRecovered");
			this.lblRecovered.Name = "lblRecovered";
			// 
			// lblTotal
			// 
			this.lblTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblTotal, "lblTotal");
			this.lblTotal.Name = "lblTotal";
			// 
			// pnlBottom
			// 
			resources.ApplyResources(this.pnlBottom, "pnlBottom");
			this.pnlBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBottom.Controls.Add(this.lblError);
			this.pnlBottom.Controls.Add(this.lblRecovered);
			this.pnlBottom.Controls.Add(this.lblTotal);
			this.pnlBottom.Name = "pnlBottom";
			// 
			// lblError
			// 
			this.lblError.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblError, "lblError");
			this.lblError.Name = "lblError";
			// 
			// progressBar1
			// 
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnPause
			// 
			resources.ApplyResources(this.btnPause, "btnPause");
			this.btnPause.Name = "btnPause";
			this.btnPause.UseVisualStyleBackColor = true;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// RecoveryProgress
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.progressBar1);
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
			resources.ApplyResources(this, "$this");
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Name = "RecoveryProgress";
			this.pnlBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.Label lblFileDownLoadingName;
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Label lblFileDownLoadingNameText;
		private System.Windows.Forms.Label lblProgressText;
		private System.Windows.Forms.Label lblFilesProcessed;
		private System.Windows.Forms.Label lblOperationText;
		private System.Windows.Forms.Label lblOriginalFileText;
		private System.Windows.Forms.Label lblOperation;
		private System.Windows.Forms.Label lblOriginalFile;
		private System.Windows.Forms.Label lblRecovered;
		private System.Windows.Forms.Label lblTotal;
		private System.Windows.Forms.Panel pnlBottom;
		private System.Windows.Forms.Label lblError;
		private System.Windows.Forms.ProgressBar progressBar1;
		private DorbeVex.Client.Library.UI.Controls.ColorButton btnCancel;
		private DorbeVex.Client.Library.UI.Controls.ColorButton btnPause;
	}
}
