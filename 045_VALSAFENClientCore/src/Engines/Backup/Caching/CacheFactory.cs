/*
 * Builds the cache and delta file objects for the cache. A baseline file is named by the delta
 * factory that accepts the target and lives in the user's cache folder, while a delta file gets a
 * random name in the user's temp folder. All objects share one cache, network manager and
 * fingerprint calculator, and the settings are taken from the account once, at construction.
 */
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using System;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    class CacheFactory : ICacheFactory
    {
        private readonly ICache _cache;
        private readonly INetworkManager _networkManager;
        private readonly IUserSettings _settings;
        private readonly IFingerprintCalculator _fingerprintCalculator;
        private readonly string _emptyHash = new string('0', 64);

        public CacheFactory(ICache cache, INetworkManager networkManager, IFingerprintCalculator fingerprintCalculator, Account account)
        {
            _cache = cache;
            _networkManager = Guard.AgainstNull(networkManager, "networkManager");
            _fingerprintCalculator = fingerprintCalculator;
            _settings = account.Settings;
        }

        public IBaseLineCacheFile NewCacheFile(DataUnit target)
        {
            // Returns null when no delta factory accepts the target as a baseline, so callers must
            // expect no cache file.
            var factory = ResolveDeltaFactory(target);
            if (factory == null) {
                return null;
            }

            var cacheFileName = Path.Combine(_settings.FolderCache, factory.GetCacheFileName(target));
            // A newly named cache file gets ID -1, while the overload below takes the primary key
            // of an existing record.
            return new CacheFile(_cache, _networkManager, _fingerprintCalculator, target, cacheFileName) { ID = -1 };
        }

        public IBaseLineCacheFile NewCacheFile(DataUnit target, string path, long pk)
        {
           return new CacheFile(_cache, _networkManager, _fingerprintCalculator, target, path) { ID = pk };
        }

        public IDeltaCacheFile NewDeltaFile(DataUnit target, string sha256, long pk)
        {
            // The N format gives 32 hex digits without hyphens, so each delta gets a distinct name
            // made of delta_ and those digits.
            var name = string.Format("delta_{0:N}", Guid.NewGuid());
            var path = Path.Combine(_settings.FolderTemp, name);
            // The constructor receives the raw hash, which DeltaFile uses to decide whether to
            // check the baseline, while HashId falls back to _emptyHash when none is given.
            return new DeltaFile(_cache, _networkManager, target, path, sha256) { HashId = sha256 ?? _emptyHash };
        }

        private IDeltaFactory ResolveDeltaFactory(DataUnit target)
        {
            // The bool result is not used; the out value is returned, and callers test it for
            // null.
            _cache.DeltaFactoryResolver.TryResolveByBaseLine(target, out IDeltaFactory deltaFactory);
            return deltaFactory;
        }
    }
}
