/*
 * Runs one recovery for the account in IRecoveryContext and reports it as it goes. The public
 * RunRecovery resets cancellation and publishes a start message, which also opens a CSV report. It
 * then gets the encryption key, retrying through network outages, and hands each file the context
 * lists to a RecoveryBatchProcessorManager. It waits for every batch before publishing completion.
 * Stop, Pause and Resume act from other callers through the shared cancellation source and
 * _manager. Whatever the outcome, the finally block sends a finished event, cleans up the context
 * and disposes the source and the manager.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Client.Core.Engines.Recovery.GlobalEventNotifier;
using VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public class RecoveryProcessor : Logged
	{
		private readonly IEncKeyProvider _encKeyProvider;
		private readonly IEventBus _eventBus;
		private readonly IGlobalNotifier _globalNotifier;
		private readonly string _reportsFolder;
		private readonly IOverrideFileResolver _resolver;
		private readonly IUndefinedOriginalPathResolver _undefinedOriginalPathResolver;
		/// <summary>
		/// _cancellation is the token taken from the current source. Sessions and waits observe
		/// this token, and Stop cancels through the source.
		/// </summary>
		private CancellationTokenSource _cancellationSource;
		private CancellationToken _cancellation;
		private CsvFileReportRecovery _csvRecovery;
		/// <summary>
		/// Set only once a run begins enumerating files. Until then Pause, Resume and the final
		/// progress snapshot find it null.
		/// </summary>
		private RecoveryBatchProcessorManager _manager;

		public RecoveryProcessor(IRecoveryContext context, IOverrideFileResolver resolver, IUndefinedOriginalPathResolver undefinedOriginalPathResolver, IEncKeyProvider encKeyProvider, IGlobalNotifier globalNotifier)
		{
			Guard.AgainstNull(context, nameof(context));
			Guard.AgainstNull(resolver, nameof(resolver));
			Guard.AgainstNull(encKeyProvider, nameof(encKeyProvider));
			Guard.AgainstNull(undefinedOriginalPathResolver, nameof(undefinedOriginalPathResolver));

			Context = context;
			_resolver = resolver;
			_undefinedOriginalPathResolver = undefinedOriginalPathResolver;
			_encKeyProvider = encKeyProvider;
			// The same bus goes to every RecoverySession and to the CSV report created at start.
			_eventBus = new EventBus(null);
			_reportsFolder = ApplicationSettings.CsvReportsFolderFor(context.Account.Login);
			_globalNotifier = globalNotifier;
			_cancellationSource = new CancellationTokenSource();
			_cancellation = _cancellationSource.Token;
		}

		public CancellationToken Cancellation
		{
			get { return _cancellation; }
		}

		public bool IsPaused { get; private set; }

		public IRecoveryContext Context { get; }

		public void RunRecovery()
		{
			using (Operation operation = this.Operation("RunRecovery"))
			{
				IsPaused = false;

				// A source left from an earlier run may already be disposed or cancelled. A fresh
				// source makes sure the new run does not start out cancelled.
				if (_cancellationSource != null)
				{
					_cancellationSource.Dispose();

					_cancellationSource = new CancellationTokenSource();
					_cancellation = _cancellationSource.Token;
				}

				OnRecoveryStarted();

				try
				{
					OnOperation(Resources.Preparing);
					IEncKey encryptionKey = GetEncryptionKey();
					// A cancel during key retrieval completes the run without an error message;
					// the finally block still reports the end and cleans up.
					if (_cancellation.IsCancellationRequested)
					{
						OnRecoveryCompleted();
						return;
					}

					OnOperation(Resources.RecoveryProcessor_RunRecovery_Building_files_list___);
					RunRecovery(encryptionKey);
				}
				catch (InvalidEncryptionKeyHashException e)
				{
					// A bad key hash ends the run with a failure message that includes the
					// exception text.
					operation.Error(e, "Recovery Error");
					OnRecoveryCompleted($"{Resources.Recovery_is_failed}: {e.Message}");
				}
				catch (Exception error)
				{
					// An exception raised after Stop counts as a normal end, with no error text.
					if (_cancellation.IsCancellationRequested)
					{
						OnRecoveryCompleted();
					}
					else
					{
						operation.Error(error, "Recovery Error");
						OnRecoveryCompleted(error.Message);
					}
				}
				finally
				{
					// With no manager, because the run failed or was cancelled before enumeration,
					// a placeholder marked IsFailed is sent with only the recovery id.
					RecoveryProgress lastProgress = _manager?.GetProgress() ?? new RecoveryProgress
					{
						RecoveryId = Context.RecoveryId,
						IsFailed = true,
					};
					Account account = Context.Account;
					// Started without being awaited, so cleanup below does not wait for the event
					// to reach central management.
					_ = Task.Factory.StartNew(async () =>
					{
						CentralManagementEventSender res = new CentralManagementEventSender(account);
						await res.SendRecoveryFinishedEvent(lastProgress);
					});

					// The source is disposed here, so a later Stop hits a disposed source and its
					// exception is swallowed there.
					operation.Operation("Clear temporary directory", Context.Cleanup);
					_cancellationSource?.Dispose();
					_manager?.Dispose();
				}
			}
		}

		private void RunRecovery(IEncKey encryptionKey)
		{
			using (Operation operation = this.Operation("RunRecovery"))
			{
				RecoverySession session = new RecoverySession(
					Context,
					_resolver,
					_undefinedOriginalPathResolver,
					encryptionKey,
					_eventBus,
					new LocalBackupManager(Context.Account),
					_cancellation);

				RecoveryBatchProcessorManager manager = new RecoveryBatchProcessorManager(session);
				// Stored before enumeration so that Pause and Resume can reach the batch
				// processors while files are still being queued.
				_manager = manager;
				operation.Operation("Enumerating files", () =>
				{
					foreach (Domain.DataUnit recoveryFile in Context.GetRecoveryFiles())
					{
						// Checked for each file, so a Stop during enumeration raises
						// OperationCanceledException. The outer catch reports that as a normal
						// completion.
						_cancellation.ThrowIfCancellationRequested();
						manager.PutFileToNextWaitingBatchProcessor(recoveryFile);
					}
				});

				operation.Operation("Waiting for all RecoveryBatchProcessors", () =>
				{
					// Batches that were filled but not yet started are launched first, then all
					// batches are waited on.
					manager.RunAllWaiting();
					manager.WaitAll();
				});

				OnRecoveryCompleted();
			}
		}

		/// <summary>
		/// Loops until a key's secret is retrieved. Retrieval failures and bad server responses
		/// become warnings and are retried at once. Connection failures block until the server
		/// answers a ping, then retry. Any other exception, cancellation included, goes up to the
		/// caller.
		/// </summary>
		private IEncKey GetEncryptionKey()
		{
			using (this.Operation())
			{
				IEncKey encryptionKey = null;
				while (encryptionKey == null)
				{
					try
					{
						IEncKey key = _encKeyProvider.GetKey(Context.Account);
						// Requesting the secret checks the key now. A failure lands in the catches
						// below instead of surfacing later in the recovery.
						key.GetSecret(_cancellation);
						encryptionKey = key;
					}
					catch (CannotRetrieveEncryptionKeyException e)
					{
						Log.Warn(e);
						OnWarning(Resources.RecoveryProcessor_RunRecovery_Invalid_Encryption_key__Failed_to_receive_response_from_remote_server);
					}
					catch (ServerBadResponseException e)
					{
						Log.Warn(e.Message);
						OnWarning(e.Message);
					}
					catch (Exception exception)
					{
						if (exception is System.Net.WebException || exception is EndpointNotFoundException || exception is CommunicationException)
						{
							OnOperation(Resources.InternetConnectionLost);

							IWebBinding binding = Web.WS.Binding;
							Guard.AgainstNull(binding, nameof(binding));
							PingConnection pingConection = new PingConnection(binding.Url<IUtilities>());
							// When a ping attempt fails, the backup server name is refreshed and
							// the next attempt uses the new URL.
							EventHandler<ConnectionIsNotEstablishedArgs> onEstablishFailed = (a, args) =>
							{
								binding.TryUpdateBackupServerName();
								args.NewUri = binding.Url<IUtilities>();
							};

							EventHandler<ConnectingArgs> onConnecting = (a, args) =>
							{
								args.NewUri = binding.Url<IUtilities>();
							};
							pingConection.IsNotEstablished += onEstablishFailed;
							pingConection.Connecting += onConnecting;
							try
							{
								pingConection.Establish(_cancellation);
							}
							finally
							{
								// Both handlers are detached even when Establish throws, for
								// example on cancellation.
								pingConection.IsNotEstablished -= onEstablishFailed;
								pingConection.Connecting -= onConnecting;
							}

							// Establish can return because cancellation was requested. This check
							// stops the loop from marking the connection good and retrying in that
							// case.
							_cancellation.ThrowIfCancellationRequested();

							binding.MarkConnectionToBackupServerAsSuccess();
							OnOperation(Resources.Preparing);
							continue;
						}

						throw;
					}
				}

				return encryptionKey;
			}
		}

		public void OnError(string errorMessage, string system, string file)
		{
			RecoveryProcessorMessage.OnError(this, errorMessage, system, file);
		}

		private void OnWarning(string warningMessage)
		{
			RecoveryProcessorMessage.OnWarning(this, warningMessage);
		}

		private void OnOperation(string operation, string system = null, string file = null)
		{
			RecoveryProcessorMessage.OnOperation(this, operation, system, file);
		}

		/// <summary>
		/// Only cancels. Completion is reported by RunRecovery once the work observes the token.
		/// Any exception from Cancel is ignored.
		/// </summary>
		public void Stop()
		{
			Log.Info("Stop");
			IsPaused = false;
			if (_cancellationSource != null)
			{
				try
				{
					_cancellationSource.Cancel();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Before a manager exists, only the flag changes.
		/// </summary>
		public void Pause()
		{
			Log.Info("Pause");
			_manager?.PauseAll();
			IsPaused = true;
		}

		public void Resume()
		{
			Log.Info("Resume");
			_manager?.ResumeAll();
			IsPaused = false;
		}

		private void OnRecoveryStarted()
		{
			if (!Directory.Exists(_reportsFolder))
			{
				Directory.CreateDirectory(_reportsFolder);
			}

			// The report is named from the current time and subscribes through the shared event
			// bus.
			_csvRecovery = new CsvFileReportRecovery(_reportsFolder, SystemClock.Now, new CsvFileReportWriter(), _eventBus);
			RecoveryProcessorMessage.OnRecoveryStarted(this, Context.TotalSize, Context.RecoveryDirectory);
			_globalNotifier.FireRecoveryStarted();
		}

		private void OnRecoveryCompleted(string result = null)
		{
			// Nulling the report after the first call means a repeated completion skips this
			// block. The retention pass then keeps the last CsvReportsKeepLast reports found in
			// the folder.
			if (_csvRecovery != null)
			{
				string reportPath = _csvRecovery.ReportPath;
				_csvRecovery.Dispose();
				_csvRecovery = null;

				Global.SetRecoveryRegistry(reportPath);
				CsvFileReportRetention retention = new CsvFileReportRetention(Directory.GetFiles(_reportsFolder));
				retention.Keep(DorbeVex.ObraLio.Contracts.BackupType.None, ApplicationSettings.CsvReportsKeepLast);
			}

			RecoveryProcessorMessage.OnRecoveryCompleted(this, result);
			_globalNotifier.FireRecoveryFinished();
		}
	}
}
