/*
 * Carries the objects a cache needs: the network manager and account are required at construction,
 * while the other services are set afterwards and may stay null.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using System;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class CacheParams : ICacheParams
    {
        private IFileRemover _fileRemover;

        public CacheParams(Account account, INetworkManager networkManager)
        {
            NetworkManager = Guard.AgainstNull(networkManager, "networkManager");
            Account = Guard.AgainstNull(account, "account");
        }

        public INetworkManager NetworkManager { get; }

        public Account Account { get; }

        public IEventBus EventBus { get; set; }

        public ICancellation UserCancellation { get; set; }

        public IFingerprintCalculator FingerprintCalculator { get; set; }

        public IFileRemover FileRemover
        {
            // Creates a CacheFileRemover on the network manager at the first read when none was
            // set; setting null makes the next read create a new one.
            get { return _fileRemover ?? (_fileRemover = new CacheFileRemover(NetworkManager)); }
            set { _fileRemover = value; }
        }

        public IDeltaFactoryResolver DeltaFactoryResolver { get; set; }

        public ICacheFactory CacheFactory { get; set; }
    }
}
