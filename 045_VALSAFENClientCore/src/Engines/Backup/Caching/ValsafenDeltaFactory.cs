/*
 * Keeps a byte-for-byte copy of the file as its baseline and builds deltas with the native Xdelta
 * wrapper. Baselines are named by a bare GUID with no extension, which is what IsMyBaseLine tests.
 * Size is the copy's length, and integrity is a SHA-256 match.
 */
using System.IO;
using DorbeVex.Client.Library.Pinvoke;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class ValsafenDeltaFactory : IDeltaFactory
    {
        public IUserSettings UserSettings { get; }

        public ValsafenDeltaFactory(IUserSettings userSettings)
        {
            UserSettings = userSettings;
        }

        /// <summary>
        /// Copies in 1 MB chunks and checks for cancellation after each read, before writing. A
        /// cancel therefore throws OperationCanceledException and leaves the chunks already written
        /// in outputPath.
        /// </summary>
        public string CreateBaseLine(DataUnit original, string outputPath, ICancellation cancellation)
        {
            using (Stream input = original.OpenRead())
            using (var output = File.Open(outputPath, FileMode.Create, FileAccess.Write))
            {
                int readBytes;
                const int oneMbBlock = 1024 * 1024;
                var buffer = new byte[oneMbBlock];
                while ((readBytes = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (cancellation.IsCanceled())
                        throw new System.OperationCanceledException();
                    output.Write(buffer, 0, readBytes);
                }
                // Unlike the block-hash factory, the returned path is the baseline file itself.
                return outputPath;
            }
        }

        public void CreateDelta(string baseLine, string newVersion, string output)
        {
            // A non-zero code is treated as failure. Even a zero code is not trusted until the
            // output file is confirmed to exist.
            var result = Xdelta.CreateDelta(baseLine, newVersion, output);
            if (result != 0)
            {
                throw new DeltaGenerationException($"Cannot generate delta. XDelta exit code=[{result}]");
            }

            if (!File.Exists(output))
            {
                throw new DeltaGenerationException($"Delta [{newVersion}] was not created by XDelta");
            }
        }

        public string GetCacheFileName(DataUnit unit)
        {
            return System.Guid.NewGuid().ToString("N");
        }

        public long GetBaseLineSize(ICacheFile baseLine)
        {
            return new FileInfo(baseLine.Path).Length;
        }

        /// <summary>
        /// The comparison is an ordinal string equality, so the same hash written in different hex
        /// letter case does not match.
        /// </summary>
        public bool CheckIntegrity(IBaseLineCacheFile cacheFile, string referenceSha256)
        {
            return cacheFile.GetSha256() == referenceSha256;
        }

        public static bool IsMyBaseLine(string cachedFilePath)
        {
            // Any path without an extension counts as this factory's baseline, and a .bh path
            // never does.
            return Path.GetExtension(cachedFilePath) == string.Empty;
        }
    }
}
