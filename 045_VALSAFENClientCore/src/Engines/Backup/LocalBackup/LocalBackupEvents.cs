using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup
{
    /// <summary>
    /// Raised when local backup is paused or resumed; a running local restore pauses its reading.
    /// </summary>
    public class LocalBackupChanged : Event<LocalBackupState>
    {
    }

    /// <summary>
    /// Raised with the bytes read so far while a local backup file is restored.
    /// </summary>
    public class LocalBackupBytesRead : Event<BytesReadEventArgs>
    {
    }
}
