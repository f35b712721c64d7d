/*
 * One kind of delta strategy. It creates baselines under cancellation and returns a string, and
 * writes deltas from a baseline and a new version to an output path. It also names cache files,
 * sizes baselines and checks them against a SHA-256.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public interface IDeltaFactory
    {
        IUserSettings UserSettings { get; }
        string CreateBaseLine(DataUnit original, string outputPath, ICancellation cancellation);

        void CreateDelta(string baseLine, string newVersion, string output);

        string GetCacheFileName(DataUnit unit);
        long GetBaseLineSize(ICacheFile baseLine);

        bool CheckIntegrity(IBaseLineCacheFile cacheFile, string referenceSha256);
    }
}
