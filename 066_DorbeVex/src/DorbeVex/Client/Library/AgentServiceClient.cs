/*
 * Keeps a WCF duplex connection to the local agent service, passes calls on to it, and raises its
 * callbacks as .NET events. Init starts GetClient on a background thread and also starts a
 * 5-second timer that retries GetClient while disconnected. The timer stops once a channel opens
 * and restarts when a channel faults or an attempt fails. Each forwarding method first calls
 * ThrowIfDisconnected, which makes one reconnect attempt before throwing AgentOfflineException.
 * The nested Monitor receives agent callbacks, records running backups in a lock-guarded list and
 * releases the wait in PauseBackupQueue.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Caliburn.Micro;
using Operations;
using VALSAFEN.Contracts.Shared;
using DorbeVex.Client.Library.Events;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.ObraLio.Contracts;
using System.Collections.Generic;

namespace DorbeVex.Client.Library
{
	public class AgentServiceClient : IHandle<NewAccountCreatedMessage>, IAgentServiceClient
	{
		#region Fields

		/// <summary>
		/// _sync guards creation and disposal of _pingTimer, and _syncBackupNames guards _backups,
		/// so the two never block each other.
		/// </summary>
		private readonly object _sync = new object();
		private readonly object _syncBackupNames = new object();
		private readonly IAgentMonitor _monitor;
		private Timer _pingTimer;
		private IAgent _client;
		private static IAgentServiceClientFactory _factory;
		/// <summary>
		/// Backups the agent reported as running, keyed by file name and type; entries are added on
		/// start or running callbacks, removed on completion, and all cleared when the connection
		/// is lost.
		/// </summary>
		private readonly List<Tuple<string, BackupType>> _backups = new List<Tuple<string, BackupType>>();
		/// <summary>
		/// PauseBackupQueue blocks on this event until the agent calls back BackupQueuePaused or
		/// the channel faults.
		/// </summary>
		private readonly AutoResetEvent _queuePausedEvent = new AutoResetEvent( false );

		#endregion

		public AgentServiceClient()
		{
			_monitor = new Monitor( this );
		}

		/// <summary>
		/// Built once, on first access to Instance, using whatever Factory returns at that moment,
		/// so a custom factory must be set before then; ExecutionAndPublication lets only one
		/// thread run the delegate.
		/// </summary>
		private static readonly Lazy<IAgentServiceClient> _instance = new Lazy<IAgentServiceClient>( () => Factory.CreateAgentServiceClient(), LazyThreadSafetyMode.ExecutionAndPublication );

		public event EventHandler ConnectionEstablished;

		public event EventHandler ConnectionLost;

		public event Action<string, BackupType> BackupRunning;

		public event EventHandler<BackupCompletedEventArgs> BackupCompleted;

		public static IAgentServiceClientFactory Factory
		{
			// With no factory set, every read creates a new default factory; it is not stored in
			// _factory.
			get { return _factory ?? new AgentServiceClientFactory(); }
			set { _factory = value; }
		}

		public static IAgentServiceClient Instance => _instance.Value;

		public void Init()
		{
			// GetClient runs on a thread pool thread through delegate BeginInvoke, and the
			// callback calls EndInvoke to finish the asynchronous call; GetClient catches its own
			// exceptions.
			new AsyncMethodCaller( GetClient ).BeginInvoke( ar => { var caller = (AsyncMethodCaller)( (AsyncResult)ar ).AsyncDelegate; caller.EndInvoke( ar ); }, null );
			// Started right away so a failed first attempt is retried every 5 seconds.
			StartPingChecking();
			Context.I.LogManager.EventAggregator.Subscribe( this );
		}

		private void TriggerEventConnectionEstablished()
		{
			ConnectionEstablished?.Invoke( this, EventArgs.Empty );
		}

		private void TriggerEventConnectionLost()
		{
			// Completion callbacks from the lost channel will not arrive, so the running list is
			// emptied here.
			lock( _syncBackupNames )
				_backups.Clear();

			ConnectionLost?.Invoke( this, EventArgs.Empty );
		}

		private void TriggerEventBackupRunning( string fileName, BackupType type )
		{
			// Null or empty names are not recorded, but the event is still raised with them.
			if( !string.IsNullOrEmpty( fileName ) )
			{
				lock( _syncBackupNames )
					_backups.Add( Tuple.Create( fileName, type ) );
			}

			BackupRunning?.Invoke( fileName, type );
		}

		private AfterCompleteActions TriggerEventBackupCompleted( string fileName, BackupType type )
		{
			if( !string.IsNullOrEmpty( fileName ) )
			{
				lock( _syncBackupNames )
					_backups.RemoveAll( n => n.Item1.Equals( fileName, StringComparison.OrdinalIgnoreCase ) && type.HasFlag( n.Item2 ) );
			}

			var eventArg = new BackupCompletedEventArgs( fileName, type );
			BackupCompleted?.Invoke( this, eventArg );
			// Handlers can set AfterCompleteAction on the shared args; the final value goes back
			// to the agent as the callback's return value.
			return eventArg.AfterCompleteAction;
		}

		private void StartPingChecking()
		{
			lock( _sync )
			{
				if( _pingTimer == null )
				{
					// First tick after 5 seconds, then every 5 seconds; each tick reconnects only
					// while disconnected.
					_pingTimer = new Timer( o =>
											{
												if( IsDisconnected )
													GetClient();
											},
											null,
											5 * 1000,
											5 * 1000 );
				}
			}
		}

		private void StopPingChecking()
		{
			lock( _sync )
			{
				if( _pingTimer != null )
				{
					_pingTimer.Dispose();
					_pingTimer = null;
				}
			}
		}

		public bool IsConnected => !IsDisconnected;

		public bool IsDisconnected
		{
			get
			{
				// Read once into a local so both state checks see the same channel even if _client
				// is replaced concurrently.
				var client = _client;
				// Opening counts as connected, so a channel still being opened is not treated as
				// offline.
				return client == null || ( ( (IClientChannel)client ).State != CommunicationState.Opened && ( (IClientChannel)client ).State != CommunicationState.Opening );
			}
		}
		public IEnumerable<Tuple<string, BackupType>> RunningBackups
		{
			get
			{
				// Returns an array snapshot so callers can enumerate it without holding the lock.
				lock( _syncBackupNames )
					return _backups.ToArray();
			}
		}

		public IReadOnlyCollection<Request> GetQueue()
		{
			ThrowIfDisconnected();

			return _client.GetQueue();
		}

		public void PullRemotePolicies()
		{
			ThrowIfDisconnected();

			_client.PullRemotePolicies();
		}

		public void CleanupCache( CleanupCacheRequest request )
		{
			ThrowIfDisconnected();

			_client.CleanupCache( request );
		}

		public void CancelBackups( string userName )
		{
			using( var log = this.Operation( mode: ReportLogModes.VALSAFEN_ERROR ) )
			{
				// When no process named VALSAFENAgent exists, this returns quietly without
				// contacting the channel or throwing.
				Process[] processes = Process.GetProcessesByName( "VALSAFENAgent" );
				if( !processes.Any() )
				{
					log.Info( "VALSAFENAgent is not running" );
					return;
				}
				ThrowIfDisconnected();

				_client.CancelBackups( userName );
			}
		}

		public bool ProcessHasWritePermission( ProcessHasWritePermissionRequest request )
		{
			ThrowIfDisconnected();

			return _client.ProcessHasWritePermission( request );
		}

		public void ReloadThrottlingSettings()
		{
			ThrowIfDisconnected();

			_client.ReloadThrottlingSettings();
		}

		public void ReloadSchedulingSettings()
		{
			ThrowIfDisconnected();

			_client.ReloadSchedulingSettings();
		}

		public void PauseBackupQueue( long autoResumeTimeMs )
		{
			using( var log = this.Operation( mode: ReportLogModes.VALSAFEN_ERROR ) )
			{
				Process[] processes = Process.GetProcessesByName( "VALSAFENAgent" );
				if( !processes.Any() )
				{
					log.Info( "VALSAFENAgent is not running" );
					return;
				}
				ThrowIfDisconnected();
				// Reset before sending the request so that a signal left from an earlier fault or
				// pause cannot end the wait below early.
				_queuePausedEvent.Reset();

				_client.PauseBackupQueue( autoResumeTimeMs );
				log.Info( "Pause Backup Queue" );
				// Waits with no timeout until Monitor.BackupQueuePaused or Channel_Faulted sets
				// the event.
				_queuePausedEvent.WaitOne();
				// A pause the dropped agent never confirmed is reported as an offline agent.
				if( IsDisconnected )
					throw new AgentOfflineException();
			}
		}

		public void ResumeBackupQueue()
		{
			// Unlike PauseBackupQueue, this logs nothing and does not wait for the
			// BackupQueueResumed callback.
			Process[] processes = Process.GetProcessesByName( "VALSAFENAgent" );
			if( !processes.Any() )
			{
				return;
			}
			ThrowIfDisconnected();

			_client.ResumeBackupQueue();
		}

		private void HandlePausedSucessfully()
		{
			_queuePausedEvent.Set();
		}

		private void HandleResumedSucessfully()
		{
		}

		private void ThrowIfDisconnected()
		{
			// One synchronous reconnect attempt, after which the state is checked again.
			if( IsDisconnected )
				GetClient();
            if( IsDisconnected )
			    throw new AgentOfflineException();
		}

		private void GetClient()
		{
			// A new factory is made for each attempt, and agent callbacks are sent to _monitor;
			// the object-graph limit is raised to int.MaxValue.
			var factory = new DuplexChannelFactory<IAgent>( _monitor, AgentBinding.CreateBinding(), new EndpointAddress( Urls.UploadAgentUrl ) );
			factory.SetMaxObjectItemsInGraph( int.MaxValue );

			try
			{
				var client = factory.CreateChannel();

				IClientChannel channel = (IClientChannel)client;
				// Handlers are attached before Open so that opening raises Channel_Opened.
				channel.Faulted += Channel_Faulted;
				channel.Opened += Channel_Opened;
				channel.Open();

				StopPingChecking();

				// Connect runs before _client is replaced, so if it throws, the previous _client
				// stays in place and the catch block schedules retries.
				client.Connect();

				( _client as ICommunicationObject )?.Abort();
				// The previous channel is aborted first so that only one live channel is held.
				_client = client;

			}
			catch( Exception )
			{
				// Aborting the factory closes any channel it created; the exception is swallowed
				// and the timer resumes retries.
				factory.Abort();
				StartPingChecking();
			}
		}
		private void Channel_Opened( object sender, EventArgs e )
		{
			StopPingChecking();
			TriggerEventConnectionEstablished();
		}

		private void Channel_Faulted( object sender, EventArgs e )
		{
			if( sender is IClientChannel channel )
			{
				// Detaching stops the dead channel from raising more events into this instance.
				channel.Faulted -= Channel_Faulted;
				channel.Opened -= Channel_Opened;
			}
			StartPingChecking();
			// Releases any PauseBackupQueue waiter, which then sees IsDisconnected and throws
			// AgentOfflineException.
			_queuePausedEvent.Set();
			TriggerEventConnectionLost();
		}

		/// <summary>
		/// Callback object for the duplex channel; only backup session and queue pause/resume
		/// callbacks are forwarded, the rest do nothing.
		/// </summary>
		private sealed class Monitor : IAgentMonitor
		{
			private readonly AgentServiceClient _client;

			public Monitor( AgentServiceClient client )
			{
				_client = client;
			}

			void IAgentMonitor.BackupSessionStarted( BackupType type, string fileNames )
			{
				// Started and running callbacks both add an entry, so one session can appear
				// twice; RemoveAll on completion removes both.
				_client.TriggerEventBackupRunning( fileNames, type );
			}

			public void BackupSessionRunning( BackupType type, string fileNames )
			{
				_client.TriggerEventBackupRunning( fileNames, type );
			}

			AfterCompleteActions IAgentMonitor.BackupSessionCompleted( BackupType type, string fileNames, string backupSessionProgress )
			{
				var action = _client.TriggerEventBackupCompleted( fileNames, type );
				return action;
			}

			void IAgentMonitor.FileStarted( string filePath, long expected, FileStatus status ) { }

			void IAgentMonitor.BytesProcessed( long bytes ) { }

			void IAgentMonitor.BytesUploaded( long bytes ) { }

			void IAgentMonitor.Uploaded( string filePath, long bytes ) { }

			void IAgentMonitor.FileFailed( string filePath, long bytes ) { }

			void IAgentMonitor.FileStatus( string path, FileStatus status ) { }

			void IAgentMonitor.UnchangedFiles( long count, long bytes ) { }

			void IAgentMonitor.SetBackupSummary( BackupSummary summary ) { }

			void IAgentMonitor.Notify( MessageType type, string messageId ) { }

			void IAgentMonitor.StatusChanged( AgentStatus status ) { }

			void IAgentMonitor.Ping( BackupStateCounters counters ) { }

			void IAgentMonitor.UploadedFileFailed( long size ) { }

			void IAgentMonitor.SetBytesToProcess( long size ) { }

			void IAgentMonitor.DatabaseUploaded( string path ) { }

			void IAgentMonitor.FileProcessed( string path, long size ) { }

			void IAgentMonitor.DatabaseUnavailable( string path ) { }

			public void NotifyBackupStateChanged( BackupStateCounters counters ) { }

			public void NotifyInstantSpeedChanged( long instantSpeed ) { }

			public void BackupQueuePaused()
			{
				_client.HandlePausedSucessfully();
			}

			public void BackupQueueResumed()
			{
				_client.HandleResumedSucessfully();
			}

		}

		/// <summary>
		/// Received through the Subscribe call in Init; any failure, including an offline agent, is
		/// logged and not rethrown.
		/// </summary>
		public void Handle( NewAccountCreatedMessage message )
		{
			using( var log = this.Operation( null, mode: ReportLogModes.VALSAFEN_ERROR ) )
			{
				try
				{
					PullRemotePolicies();
				}
				catch( Exception ex )
				{
					log.Error( ex );
				}
			}
		}
	}
}
