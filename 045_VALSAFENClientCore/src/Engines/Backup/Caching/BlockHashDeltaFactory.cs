/*
 * Builds baselines for large files as lists of CRC32C hashes of 4096-byte blocks instead of full
 * copies, and makes deltas against those baselines. CreateBaseLine hashes a private copy of the
 * unit into the output file and returns the path of that copy. CreateDelta accepts only a .bh
 * baseline. It reads back the stored hashes and hands them, with the new version read in blocks,
 * to BlockHashDeltaWriter. Baseline size and integrity are read from the hash file itself, not
 * from the copied data.
 */
using System.IO;
using VALSAFEN.BlockHashDelta;
using VALSAFEN.BlockHashDelta.Exceptions;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using System;
using AlFilePath = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class BlockHashDeltaFactory : IDeltaFactory
    {
        /// <summary>
        /// This extension marks a block-hash baseline. GetCacheFileName adds it, CreateDelta
        /// requires it, and IsMyBaseLine tests for it, which is how the resolver routes a cached
        /// file back to this factory.
        /// </summary>
        public const string BlockHashExtension = ".bh";

        public IUserSettings UserSettings { get; }

        public BlockHashDeltaFactory(IUserSettings userSettings)
        {
            UserSettings = Guard.AgainstNull(userSettings, "userSettings");
        }

        /// <summary>
        /// The return value is the path of the hashed source copy, not outputPath, so the caller
        /// receives the data file while outputPath holds only the hashes.
        /// </summary>
        public string CreateBaseLine(DataUnit original, string outputPath, ICancellation cancellation)
        {
            string source;
            // A temporary unit already has its own file, so it is hashed in place; any other unit
            // is first copied to a fresh name in the user temp folder.
            if (original is ITemporary temp)
            {
                source = temp.TempPath;
            }
            else
            {
                source = GetTempFileName();
                File.Copy(original.Path(), source);
            }

            // GetLongPath lets the source be opened even when its path is longer than the classic
            // Windows limit.
            using (var input = File.OpenRead(AlFilePath.GetLongPath(source)))
            using (var output = File.Open(outputPath, FileMode.Create, FileAccess.Write))
            {
                var blwr = new BlockHashWriter(new Crc32CHashCalculator());
                // The block size of 4096 is the same one CreateDelta uses, so both sides split the
                // data at the same offsets.
                var blreader = new BlockReader(input, 4096);
                blwr.WriteBlockHash(blreader, output);
                return source;
            }
        }

        public void CreateDelta(string baseLine, string newVersion, string output)
        {
            // The comparison is ordinal and case-sensitive, so "x.BH" is rejected with
            // InvalidFileFormatException.
            if (AlFilePath.GetExtension(baseLine) != BlockHashExtension)
                throw new InvalidFileFormatException("BaseLine is not a BlockHash file.");

            using (var basLn = File.OpenRead(baseLine))
            using (var nwVer = File.OpenRead(newVersion))
            using (var resFs = File.OpenWrite(output))
            using (var tmpFs = new FileStream(GetTempFileName(), FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, 4096, FileOptions.DeleteOnClose))
            {
                var comparer = new Crc32CHashCalculator();
                var writer = new BlockHashDeltaWriter();
                var hashReader = new BlockHashReader(basLn);
                var reader = new BlockReader(nwVer, 4096);
                var hashWriter = new BlockHashWriter(comparer);
                writer.WriteDelta(hashReader, reader, hashWriter, resFs, tmpFs);
            }
        }

        /// <summary>
        /// Creates the temp folder if it is missing and returns a random 32-hex-digit name with no
        /// extension; the file itself is not created here.
        /// </summary>
        private string GetTempFileName()
        {
            var dir = UserSettings.FolderTemp;
            Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(dir);
            return Path.Combine(dir, System.Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The name is random and the unit is not used, for example "3f2a…c9.bh".
        /// </summary>
        public string GetCacheFileName(DataUnit unit)
        {
            return Path.ChangeExtension(System.Guid.NewGuid().ToString("N"), BlockHashExtension);
        }

        /// <summary>
        /// Reports the original data length recorded inside the hash file, not the size of the .bh
        /// file on disk.
        /// </summary>
        public long GetBaseLineSize(ICacheFile baseLine)
        {
            using (var stream = File.OpenRead(baseLine.Path))
            {
                return new BlockHashReader(stream).SourceLength;
            }
        }

        /// <summary>
        /// The result comes only from BlockHashReader's own check of the hash file.
        /// </summary>
        public bool CheckIntegrity(IBaseLineCacheFile cacheFile, string referenceSha256)
        {
			using (var stream = File.OpenRead(cacheFile.Path))
			{
				var bhReader = new BlockHashReader(stream);
				return bhReader.CheckForIntegrity();
			}
        }

        public static bool IsMyBaseLine(string path)
        {
            return Path.GetExtension(path) == BlockHashExtension;
        }
    }
}
