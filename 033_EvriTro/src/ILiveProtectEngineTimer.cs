using System;

namespace EvriTro
{
    /// <summary>
    /// Drives the live-protect engine: ProcessEvents on every tick, ReloadBackupset now and then.
    /// </summary>
    public interface ILiveProtectEngineTimer : IDisposable
    {
        event Action ProcessEvents;

        event Action ReloadBackupset;

        void ForceReloadBackupset();

        void ForceProcessEvents();
    }
}
