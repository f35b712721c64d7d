/*
 * Decides whether a file should get a delta baseline and, if so, which factory builds it. The
 * decision uses the account's cache level, its floor and ceiling thresholds in MB, the
 * cacheable-extension rules and the block-hash config switch. TryResolveByBaseLine turns the
 * chosen type into an instance built with the account settings. ResolveByCachedFile works the
 * other way, routing an existing cache file to its factory by extension.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class DeltaFactoryResolver : IDeltaFactoryResolver
    {
        public Account Account { get; }

        public DeltaFactoryResolver(Account account)
        {
            Account = Guard.AgainstNull(account, "account");
        }

        /// <summary>
        /// factory stays null when this returns false. Any resolved type other than
        /// BlockHashDeltaFactory produces a ValsafenDeltaFactory.
        /// </summary>
        public bool TryResolveByBaseLine(DataUnit unit, out IDeltaFactory factory)
        {
            factory = null;

            if (!TryResolveByBaseLineType(unit, out Type factoryType))
            {
                return false;
            }

            if (factoryType == typeof(BlockHashDeltaFactory))
            {
                factory = new BlockHashDeltaFactory(Account.Settings);
            }
            else
            {
                factory = new ValsafenDeltaFactory(Account.Settings);
            }

            return true;
        }

        public bool TryResolveByBaseLineType(DataUnit unit, out Type factoryType)
        {
            factoryType = null;

            // Under Never, files below the floor are rejected at once. With a floor of 100 MB, a
            // 50 MB file stops here, while a 200 MB file continues and can only end as
            // block-hashed, because the Never branch further down returns false.
            if (Account.CacheLevel == CacheLevel.Never && unit.Size < Account.IntlCacheFloorThresholdInMb.MB())
            {
                return false;
            }

            if (!ApplicationSettings.CanCacheExtension(unit.Extension))
            {
                return false;
            }

            // The block-hash route needs the global switch and an extension found in the
            // configured list, compared without regard to case.
            if (Config.Instance.EnableBlockHash && IsBlockHashType(unit.Extension))
            {
                Type result;
                switch (Account.CacheLevel)
                {
                    case CacheLevel.Intelligent:
                        // Only a size strictly above the ceiling gets block hashes. With a ceiling
                        // of 500, a 600 MB unit resolves to BlockHashDeltaFactory and a unit of
                        // exactly 500 MB resolves to a full copy.
                        result = unit.Size > Account.IntlCacheCeilingThresholdInMb.MB() ? typeof(BlockHashDeltaFactory) : typeof(ValsafenDeltaFactory);
                        break;
                    case CacheLevel.Always:
                        result = typeof(ValsafenDeltaFactory);
                        break;
                    case CacheLevel.Never:
                        result = typeof(BlockHashDeltaFactory);
                        break;
                    default:
                        // An unlisted CacheLevel value throws on this route, while the switch
                        // below lets it fall through to a full copy.
                        throw new InvalidEnumArgumentException(nameof(CacheLevel));
                }

                factoryType = result;

                return true;
            }

            // For files that are not block-hash types, Intelligent caches only up to the ceiling,
            // Never caches nothing, and Always caches every size as a full copy.
            switch (Account.CacheLevel)
            {
                case CacheLevel.Intelligent:
                    if (unit.Size > Account.IntlCacheCeilingThresholdInMb.MB())
                    {
                        return false;
                    }
                    break;
                case CacheLevel.Never:
                    return false;
            }

            factoryType = typeof(ValsafenDeltaFactory);

            return true;

        }

        /// <summary>
        /// The .bh check runs first and extension-less paths second; any other path throws
        /// InvalidOperationException.
        /// </summary>
        public IDeltaFactory ResolveByCachedFile(string cachedFilePath)
        {
            if (BlockHashDeltaFactory.IsMyBaseLine(cachedFilePath))
            {
                return new BlockHashDeltaFactory(Account.Settings);
            }

            if (ValsafenDeltaFactory.IsMyBaseLine(cachedFilePath))
            {
                return new ValsafenDeltaFactory(Account.Settings);
            }

            throw new InvalidOperationException($"Cannot resolve delta factory for [{cachedFilePath}]");
        }

        bool IsBlockHashType(string extension)
        {
            return Config.Instance.BlockHashFileTypes.Any(item => string.Compare(item, extension, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }
}
