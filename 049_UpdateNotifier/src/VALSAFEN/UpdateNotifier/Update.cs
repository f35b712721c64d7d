/*
 * Shows a progress window and runs the update check and download for the given UpdateAccount on a
 * background task, offering Retry after failures. The window's cancel command and its Closed event
 * both hand the same CancellationTokenSource to VmOnCancel, the token goes to the channel call,
 * and channel progress events drive the view model. The application exits when Run ends, whether
 * it succeeded or failed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Operations;
using Operations.Logger;
using VALSAFEN.UpdateNotifier;
using Updater.Shared;

namespace VALSAFEN.UpdateNotifier
{
	public partial class Update
	{
		public Update(UpdateAccount updateAccount)
		{
			UpdateAccount = Guard.AgainstNull(updateAccount, nameof(updateAccount));
		}

		public UpdateAccount UpdateAccount { get; }
		public Version TargetVersion => UpdateAccount.TargetVersion;

		public async Task Run()
		{
			using (var op = this.Operation())
			{
				Exception exOut = null;
				var view = new DownloadProgressView();

				try
				{
					try
					{
						var cancelTokenSource = new CancellationTokenSource();
						var vm = new DownloadProgressViewModel(
							() => { VmOnCancel(cancelTokenSource); }) { IsIndeterminate = true };

						view.DataContext = vm;
						view.Show();
						view.Activate();

						var isCancel = false;
						view.Closed += (sender, e) =>
						{
							VmOnCancel(cancelTokenSource);
							isCancel = true;
						};

						// The download runs synchronously inside the started task, so awaiting it
						// waits for the whole retry loop and carries its rethrown exceptions into
						// the catch below.
						await Task.Factory.StartNew(
							() =>
							{
								var wasDownload =
									DownloadFromLocalServer(vm, cancelTokenSource, op, view);
							});
					}
					catch (Exception ex)
					{
						exOut = ex;
						op.Error(exOut);
					}
				}
				finally
				{
					Application.Exit();
				}
			}
		}

		private bool DownloadFromLocalServer(
			DownloadProgressViewModel vm,
			CancellationTokenSource cancelTokenSource,
			Operation operation,
			DownloadProgressView downloadProgressView)
		{
			var isSuccess = false;
			// Channel progress is shown against a total of 100; setting it also resets
			// CurrentValue to zero.
			vm.TotalValue = 100;

			using var channel = new PCClientUpdateChannelWrapper(UpdateAccount.UpdateChannelBaseUrl);

			void OnChannelOnUpdateProgress(object sender, UpdateProgressEventArgs e)
			{
				vm.CurrentValue = e.Progress;
				vm.IsIndeterminate = e.IsIndeterminate;
			}

			channel.UpdateProgress += OnChannelOnUpdateProgress;

			while (true)
			{
				try
				{
					channel.CheckAndStartUpdateProcess(
						UpdateAccount.Account.Login,
						UpdateAccount.EntityIds,
						TargetVersion,
						cancelTokenSource.Token);

					break;
				}
				catch (Exception ex)
				{
					// Answering the Retry/Cancel dialog with anything but Retry logs the failure
					// and rethrows it, ending the loop.
					if (!cancelTokenSource.IsCancellationRequested
						&& MessageBox.Show(
							null,
							Properties.Resources.UpdateNotifier_ErrorWindow_Message,
							Properties.Resources.UpdateNotifier_ErrorWindow_Caption,
							MessageBoxButtons.RetryCancel,
							MessageBoxIcon.Warning)
						!= DialogResult.Retry)
					{
						operation.Error("Exception during UpdateChannel", ex);
						throw;
					}

					// After Retry the progress window is brought forward again before the next
					// attempt.
					downloadProgressView.Activate();
				}
			}

			return isSuccess;
		}
	}
}
