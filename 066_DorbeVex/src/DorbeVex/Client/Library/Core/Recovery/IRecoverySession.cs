/*
 * Bundles what a recovery run uses: the recovery context, resolvers for overwrite decisions and
 * for undefined original paths, the encryption key, the event bus, the local backup manager and a
 * cancellation token. Each IRecoveryProcessor exposes one of these, and processors reach these
 * services through it.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using System.Threading;
    using VALSAFEN.Client.Core.Events.EventBus;
    using VALSAFEN.Client.Core.Recovery;
    using VALSAFEN.Client.Core.Engines.Recovery;
    using VALSAFEN.Client.Core.Secure;
    using DorbeVex.Client.Library.Core.LocalBackup;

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
