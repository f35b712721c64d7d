/*
 * Shows live status for one RecoveryProcessor. It displays the current item's operation and byte
 * progress, the recovered, failed and total file counts, and an item progress bar whose percentage
 * is also copied into the parent form's title. Setting the RecoveryProcessor property moves the
 * event subscriptions from any earlier processor. Every handler that updates controls first
 * re-invokes itself on the UI thread.
 */
using System;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.UserControls {
	public partial class RecoveryProgress : UserControl {
		private RecoveryProcessor recoveryProcessor;
		private int countError;
		private int countSuccess;
		/// <summary>
		/// True while the user has paused through btnPause; Cancel reads it to decide whether to
		/// resume after a No.
		/// </summary>
		private bool pause;

		/// <summary>
		/// Créer une nouvelle instance de la classe <see cref="RecoveryProgress"/>.
		/// </summary>
		public RecoveryProgress() {
			InitializeComponent();

			// In the designer the constructor stops after layout, so the resource-based texts
			// below are not applied.
			if(DesignerDetector.IsComponentInDesignMode(this)) {
				return;
			}

			btnPause.Text = Resources.RecoverProgress_Pause;

			lblRecovered.Text = string.Format(Resources.RecoverProgress_RecoveredFiles, 0);
			lblError.Text = string.Format(Resources.RecoverProgress_ErrorFiles, 0);
		}

		/// <summary>
		/// Représente le moteur de récupération.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		public RecoveryProcessor RecoveryProcessor {
			get { return recoveryProcessor; }
			set {
				// Null is rejected. Handlers come off the previous processor before being added to
				// the new one, so assigning the same processor again still leaves one subscription
				// per event.
				if(value == null) {
					throw new ArgumentNullException("value");
				}
				if(recoveryProcessor != null) {
					recoveryProcessor.RecoveryItemStart -= recoveryProcessor_RecoveryItemStart;
					recoveryProcessor.RecoveryProgress -= recoveryProcessor_RecoveryProgress;
					recoveryProcessor.RecoveryItemSuccess -= recoveryProcessor_RecoveryItemSuccess;
					recoveryProcessor.RecoveryError -= recoveryProcessor_RecoveryError;
				}
				recoveryProcessor = value;
				recoveryProcessor.RecoveryItemStart += recoveryProcessor_RecoveryItemStart;
				recoveryProcessor.RecoveryProgress += recoveryProcessor_RecoveryProgress;
				recoveryProcessor.RecoveryItemSuccess += recoveryProcessor_RecoveryItemSuccess;
				recoveryProcessor.RecoveryError += recoveryProcessor_RecoveryError;

				lblTotal.Text = string.Format(Resources.RecoverProgress_TotalFiles, recoveryProcessor.FilesList.Count);
			}
		}

		/// <summary>
		/// Annule le processus de récupération.
		/// </summary>
		/// <returns>
		/// <c>true</c> si l'utilisateur a validé l'annulation.
		/// </returns>
		public bool Cancel() {
			// Pause while the question is shown so the restore does not advance while the user
			// decides; answering No resumes it unless the user had paused it.
			recoveryProcessor.Pause();
			// Only a Yes answer stops the run and returns true; the callers then disable the
			// buttons or let the form close.
			if(ElriVia.Show(this, Resources.MB_RecoverProgress_Question_Abort, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				recoveryProcessor.Stop();
				return true;
			}
			if(!pause) {
				recoveryProcessor.Resume();
			}
			return false;
		}

		private void btnCancel_Click(object sender, EventArgs e) {
			if(Cancel()) {
				btnCancel.Enabled = false;
				btnPause.Enabled = false;
			}
		}

		/// <summary>
		/// Toggles between paused and running, keeping the flag, the processor state and the button
		/// caption in step.
		/// </summary>
		private void btnPause_Click(object sender, EventArgs e) {
			if(pause) {
				pause = false;
				recoveryProcessor.Resume();
				btnPause.Text = Resources.RecoverProgress_Pause;
			} else {
				pause = true;
				recoveryProcessor.Pause();
				btnPause.Text = Resources.RecoverProgress_Resume;
			}
		}

		/// <summary>
		/// Size announced by the latest RecoveryItemStart, used when a progress event carries no
		/// total; -1 means unknown.
		/// </summary>
		long expectSize = -1;
		private void recoveryProcessor_RecoveryProgress(object sender, RecoveryProgressEventArgs args) {
			if(InvokeRequired) {
				RecoveryProgressHandler eventHandler = recoveryProcessor_RecoveryProgress;
				Invoke(eventHandler, new object[] { sender, args });
				return;
			}

			// A ByteTotal of -1 falls back to expectSize. For example, -1 with an item started at
			// 4096 bytes shows progress against 4096, while -1 in both selects the text without a
			// total.
			long byteTotal = args.ByteTotal;
			if(byteTotal == -1) {
				byteTotal = expectSize;
			}

			switch(args.Step) {
				case RecoveryProgressStep.DownloadItem:
					lblOperationText.Text = Resources.RecoverProgress_DownloadOperation;
					lblProgressText.Text = (byteTotal == -1 ?
						string.Format(Resources.RecoverProgress_DownloadProgressWithoutTotal, args.ByteProcessed.ToSizeString()) :
						string.Format(Resources.RecoverProgress_DownloadProgress, args.ByteProcessed.ToSizeString(), byteTotal.ToSizeString()));
					break;

				case RecoveryProgressStep.UncompressItem:
					lblOperationText.Text = Resources.RecoverProgress_UncompressOperation;
					lblProgressText.Text = (byteTotal == -1 ?
						string.Format(Resources.RecoverProgress_UncompressProgressWithoutTotal, args.ByteProcessed.ToSizeString()) :
						string.Format(Resources.RecoverProgress_UncompressProgress, args.ByteProcessed.ToSizeString(), byteTotal.ToSizeString()));
					break;

				// The decrypt, merge, replace and WorkWS steps show fixed texts and ignore the
				// byte counts.
				case RecoveryProgressStep.DecryptItem:
					lblOperationText.Text = Resources.RecoverProgress_DecryptOperation;
					lblProgressText.Text = Resources.RecoverProgress_DecryptProgress;
					break;

				case RecoveryProgressStep.MergingBaseIncrementItem:
					lblOperationText.Text = Resources.RecoverProgress_MergingOperation;
					lblProgressText.Text = Resources.RecoverProgress_MergingProgress;
					break;

				case RecoveryProgressStep.ReplaceItem:
					lblOperationText.Text = Resources.RecoverProgress_ReplaceOperation;
					lblProgressText.Text = Resources.RecoverProgress_ReplaceProgress;
					break;

				case RecoveryProgressStep.WorkWS:
					lblOperationText.Text = Resources.RecoverProgress_WorkWSOperation;
					lblProgressText.Text = Resources.RecoverProgress_WorkWSProgress;
					break;

				default:
					lblOperationText.Text = string.Empty;
					lblProgressText.Text = string.Empty;
					break;
			}
		}

		/// <summary>
		/// Rescales the bar to the item total on every call and clamps the processed count, so a
		/// count above the total shows a full bar instead of making the Value setter throw.
		/// </summary>
		private void RefreshProgressBar(RecoveryItemEventArgs args) {
			progressBar1.Maximum = args.ItemTotal;
			progressBar1.Value = Math.Min(progressBar1.Maximum, args.ItemProcessed);

			// The double casts avoid integer division: 3 of 8 items gives 0.375, which the "p"
			// format renders as a percentage for the title.
			string percentString = (((double)progressBar1.Value / (double)progressBar1.Maximum)).ToString("p");
			// ParentForm is null while the control sits on no form, and the title update is then
			// skipped.
			if(ParentForm != null) {
				ParentForm.Text = string.Format(Resources.RecoverProgress_ProcessedTitle, percentString);
			}
		}

		private void recoveryProcessor_RecoveryItemStart(object sender, RecoveryItemEventArgs args) {
			if(InvokeRequired) {
				RecoveryItemHandler eventHandler = recoveryProcessor_RecoveryItemStart;
				Invoke(eventHandler, new object[] { sender, args });
				return;
			}

			// A null file name blanks both labels; expectSize is still taken from args.Size in
			// either case.
			if(args.FileName != null) {
				lblOriginalFileText.Text = args.FileName;
				lblFileDownLoadingNameText.Text = string.Format(Resources.RecoverProgress_VersionFormat, args.FileName, args.Version);
			} else {
				lblOriginalFileText.Text = string.Empty;
				lblFileDownLoadingNameText.Text = string.Empty;
			}

			expectSize = args.Size;
		}

		private void recoveryProcessor_RecoveryItemSuccess(object sender, RecoveryItemEventArgs args) {
			if(InvokeRequired) {
				RecoveryItemHandler eventHandler = recoveryProcessor_RecoveryItemSuccess;
				Invoke(eventHandler, new object[] { sender, args });
				return;
			}

			// Success and error both move the bar using the item counts carried by the event, not
			// these local tallies.
			countSuccess++;
			lblRecovered.Text = string.Format(Resources.RecoverProgress_RecoveredFiles, countSuccess);
			RefreshProgressBar(args);
		}
		private void recoveryProcessor_RecoveryError(object sender, RecoveryErrorEventArgs args) {
			if(InvokeRequired) {
				RecoveryErrorHandler eventHandler = recoveryProcessor_RecoveryError;
				Invoke(eventHandler, new object[] { sender, args });
				return;
			}

			countError++;
			lblError.Text = string.Format(Resources.RecoverProgress_ErrorFiles, countError);
			RefreshProgressBar(args);
		}
	}
}
