/*
 * Bundles the dependencies handed to a cache as read-only properties. One object carries the
 * account, user cancellation, network manager, event bus, fingerprinting and the file-handling
 * factories together.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface ICacheParams
    {
        IEventBus EventBus { get; }

        INetworkManager NetworkManager { get; }

        Account Account { get; }

        ICancellation UserCancellation { get; }

        IFingerprintCalculator FingerprintCalculator { get; }

        IFileRemover FileRemover { get; }

        IDeltaFactoryResolver DeltaFactoryResolver { get; }
        ICacheFactory CacheFactory { get; }
    }
}
