using System;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.SDK.Jobs;

namespace DorbeVex.ObraLio
{
    /// <summary>
    /// The service side of Agent: ObraLioHost builds it with the context the hosts share and the
    /// power watcher, and hands it the SDK job runner, which the agent starts and stops.
    /// </summary>
    public partial class Agent
    {
        private readonly ICrossHostContext _crossHostContext;
        private readonly IBackupPowerStatusWatcher _powerStatusWatcher;
        private IJobRunner _jobRunner;

        public Agent(ICrossHostContext crossHostContext, IBackupPowerStatusWatcher powerStatusWatcher)
            : this(Guard.AgainstNull(crossHostContext, nameof(crossHostContext)).AgentEventBus)
        {
            _crossHostContext = crossHostContext;
            _powerStatusWatcher = Guard.AgainstNull(powerStatusWatcher, nameof(powerStatusWatcher));
        }

        public void Initialize(IJobRunner jobRunner)
        {
            _jobRunner = Guard.AgainstNull(jobRunner, nameof(jobRunner));
            _jobRunner.Start();
            _powerStatusWatcher.Watch(this, _eventBus);
            Initialize();
        }

        partial void UninitializeEngine()
        {
            _jobRunner?.Stop();
        }

        /// <summary>
        /// Holds the next backup while the machine is on battery and the scheduling settings ask
        /// for A/C power.
        /// </summary>
        partial void WaitForPowerStatus()
        {
            _powerStatusWatcher?.WaitForPowerStatus(_eventBus);
        }

        partial void ReloadSchedulingSettingsOfEngine()
        {
            _powerStatusWatcher?.ReloadSchedulingSettings();
        }
    }
}
