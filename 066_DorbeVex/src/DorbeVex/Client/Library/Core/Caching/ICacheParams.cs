/*
 * Gathers the collaborators a caching component works with into one get-only contract: event bus,
 * network manager, account, user cancellation, fingerprint calculator, file remover, cache filter
 * and cache factory.
 */
namespace DorbeVex.Client.Library.Core.Caching
{
    using VALSAFEN.Client.Core;
    using VALSAFEN.Client.Core.Engines.Domain;
    using VALSAFEN.Client.Core.Events.EventBus;
    using DorbeVex.Client.Library;
    using DorbeVex.Client.Library.Core.User;
    using VALSAFEN.Client.Core.AccountManagement.User;

    public interface ICacheParams
    {
        IEventBus EventBus { get; }
        INetworkManager NetworkManager { get; }
        Account Account { get; }
        ICancellation UserCancellation { get; }
        IFingerprintCalculator FingerprintCalculator { get; }
        IFileRemover FileRemover { get; }
        /// <summary>
        /// The filter and factory here are the ICacheFilter and ICacheFactory contracts from the
        /// same namespace, so a component holding these parameters can both vet units and build
        /// cache files.
        /// </summary>
        ICacheFilter CacheFilter { get; }
        ICacheFactory CacheFactory { get; }
    }
}
