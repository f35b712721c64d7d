using System;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Client.Core.AccountManagement.User;
using static System.Guid;
using static Alphaleonis.Win32.Filesystem.Path;

namespace DorbeVex.Client.Library.Core.Caching {
  /// <summary>
  /// A factory for centralized Cache and Delta FileData funnel
  /// </summary>
  internal class CacheFactory : ICacheFactory {
    private readonly ICache cache;
    private readonly INetworkManager networkManager;
    private readonly IFingerprintCalculator fingerprintCalculator;
    private readonly IUserSettings settings;
    /// <summary>
    /// 64 zeros used as the hash when no stored fingerprint is given, so HashId is never null.
    /// </summary>
    private readonly string HASHCONTROL = new string('0', 64);

    public CacheFactory(ICache cache, INetworkManager networkManager, IFingerprintCalculator fingerprintCalculator, Account account) {
      this.cache = cache;
      this.networkManager = Guard.AgainstNull(networkManager, nameof(networkManager));
      this.fingerprintCalculator = fingerprintCalculator;
      settings = account.Settings;
    }

    /// <summary>
    /// Creates a new File to be used primarily for baseline when cache doesn't already have an entry
    /// </summary>
    public ICacheFile NewCacheFile(DataUnit unit) => new CacheFile(cache, networkManager,
      fingerprintCalculator, unit, Combine(settings.FolderCache, NewGuid().ToString("N"))) {ID = -1};

    /// <summary>
    /// Creates a new File to be used to cache unit data, also used as a root for any delta
    /// </summary>
    public ICacheFile NewCacheFile(DataUnit unit, string cachePath, long dataId)
      => new CacheFile(cache, networkManager, fingerprintCalculator, unit, cachePath) {
        ID = dataId
      };

    /// <summary>
    /// Creates a new File to be used to cache a delta of the unit
    /// </summary>
    public ICacheFile NewDeltaFile(DataUnit unit, string deltaId, long dataId)
      => new DeltaFile(cache, networkManager, unit,
        Combine(settings.FolderTemp, $"{NewGuid():N}.tmp"), deltaId) {
        HashId = deltaId ?? HASHCONTROL
      };
  }
}
