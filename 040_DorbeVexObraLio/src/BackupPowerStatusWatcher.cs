/*
 * Decides from the user's scheduling settings and the battery state whether backups should be
 * paused or held back, and acts on that decision. Watch polls an agent every 30 seconds on a
 * background task. It pauses a queuing backup when AC power is lost and resumes only what it
 * paused itself. WaitForPowerStatus instead blocks its caller until the queue may run. Both read
 * the settings cached by SchedulingSettings, which stay fixed until ReloadSchedulingSettings is
 * called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using ISchedulingSettings = VALSAFEN.Client.Core.ISchedulingSettings;
using VALSAFEN.SharedEverywhere.Tools;
using DorbeVex.ObraLio.Contracts;
using Resources = VALSAFEN.Client.Core.Properties.Resources;

namespace DorbeVex.ObraLio
{
    public interface IBackupPowerStatusWatcher
    {
        ISchedulingSettings SchedulingSettings { get; }
        void Watch( IAgent agent, IEventBus eventBus );
        bool IsNeedToPauseDueToACPowerLost { get; }
        void WaitForPowerStatus( IEventBus agent );
        void ReloadSchedulingSettings();
    }

    public interface IBackupPlayer : ICancellation
    {
        void Resume();
        void Pause();
        void Cancel();
    }

	public class BackupPowerStatusWatcher : IBackupPowerStatusWatcher
	{
		#region Fields

		/// <summary>
		/// Polling periods: CheckInterval paces the Watch loop, and WaitForPowerStatusInterval
		/// paces the blocking wait.
		/// </summary>
		private readonly TimeSpan m_CheckInterval = TimeSpan.FromSeconds( 30 );
		private readonly TimeSpan m_WaitForPowerStatusInterval = TimeSpan.FromSeconds( 10 );
		private ISchedulingSettings m_SchedulingSettings;

		#endregion

		#region Constructors

		public BackupPowerStatusWatcher()
		{
		}

		#endregion

		#region Properties

		public TimeSpan CheckInterval => m_CheckInterval;

		public TimeSpan WaitForPowerStatusInterval => m_WaitForPowerStatusInterval;

		
		#endregion

		#region Methods

		public virtual void Watch(IAgent agent, IEventBus eventBus)
		{
			Task.Factory.StartNew( () =>
			{
				// Remembers whether this loop issued the pause, so a pause made elsewhere is never
				// undone here.
				var paused = false;
				// The loop has no exit condition; it keeps polling for as long as the task runs.
				while( true )
				{
					switch( agent.GetStatus() )
					{
						case AgentStatus.Queuing:
							if( IsNeedToPauseDueToACPowerLost )
							{
								eventBus?.Event<Info>().Raise( Resources.BackupPowerStatusWatcher_BackupPausedDueToACPowerOffline );
								paused = true;
								agent.PauseBackup();
							}
							break;
						case AgentStatus.QueuePaused:
							if( paused )
							{
								// should resume ONLY if backup WAS paused not by user
								if( !IsNeedToPauseDueToACPowerLost )
								{
									eventBus?.Event<Info>().Raise( Resources.BackupPowerStatusWatcher_ResumeBackupDueToACPowerOnline );
									paused = false;
									agent.ResumeBackup();
								}
							}
							break;
					}
					Thread.Sleep( CheckInterval );
				}
			} );
		}

		/// <summary>
		/// Loaded on first access and then cached, so later settings changes are only seen after
		/// ReloadSchedulingSettings.
		/// </summary>
		public virtual ISchedulingSettings SchedulingSettings => m_SchedulingSettings ?? ( m_SchedulingSettings = UserSettings.LoadSchedulingSettings() );

		public virtual bool IsOnBattery => PowerState.IsOnBattery;

		public bool IsNeedToPauseDueToACPowerLost => SchedulingSettings.PauseIfACPowerLost && IsOnBattery;

        /// <summary>
        /// Broader than IsNeedToPauseDueToACPowerLost. With StartOnACPowerOnly on and
        /// PauseIfACPowerLost off, on battery this is true while that one is false, so the queue
        /// waits but Watch leaves a queuing backup alone.
        /// </summary>
        public bool IsNeedToPauseBackupQueueDueToACPowerLost => ( SchedulingSettings.StartOnACPowerOnly || SchedulingSettings.PauseIfACPowerLost ) && IsOnBattery;

		public virtual void WaitForPowerStatus(IEventBus agent)
		{
			bool notification_sent = false;
			// Blocks the calling thread, rechecking every 10 seconds, and raises the info message
			// only once per call.
			while( IsNeedToPauseBackupQueueDueToACPowerLost )
			{
				if( !notification_sent )
				{
					agent?.Event<Info>().Raise( Resources.BackupPowerStatusWatcher_QueuePausedDueToACPowerOffline );
					notification_sent = true;
				}
				Thread.Sleep( WaitForPowerStatusInterval );
			}
		}

		public virtual void ReloadSchedulingSettings()
		{
			m_SchedulingSettings = UserSettings.LoadSchedulingSettings();
		}

		#endregion
	}

}
