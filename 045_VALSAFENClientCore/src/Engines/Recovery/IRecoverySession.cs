/*
 * Bundles what one recovery run shares: its context, the resolvers for overridden files and for
 * paths with an undefined original location, the encryption key, the event bus, the local backup
 * manager and the cancellation token.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Secure;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IRecoverySession
    {
        IRecoveryContext RecoveryContext { get; }
        IOverrideFileResolver OverrideResolver { get; }

        IUndefinedOriginalPathResolver UndefinedOriginalPathResolver { get; }

        IEncKey EncKey { get; }

        IEventBus EventBus { get; }

        ILocalBackupManager LocalBackupManager { get; }

        CancellationToken Cancellation { get; }
    }
}
