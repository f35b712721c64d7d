/*
 * Implements the protect repository contract without any storage. Each Open method returns a new
 * private reader, writer, fingerprint reader, fingerprint writer or cleaner whose methods also do
 * nothing. Reads yield empty sequences or null, counts and delete methods report zero, and writes,
 * vacuum and cache clearing are ignored. Callers can run the usual open, read, write and dispose
 * sequence against it, and every answer matches an empty repository.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect
{
    public class NullProtectRepository : IProtectRepository
    {
        /// <summary>
        /// A fresh reader is returned on each call; its Dispose does nothing, so callers may wrap
        /// it in using as with a real reader.
        /// </summary>
        public IProtectRepositoryReader OpenReader()
        {
            return new NullProtectRepositoryReader();
        }

        public IProtectRepositoryWriter OpenWriter()
        {
            return new NullProtectRepositoryWriter();
        }

        /// <summary>
        /// Returns null, the same answer as when nothing was stored. StoreProtectedDbConfig
        /// discards its argument, so a later load still yields null.
        /// </summary>
        public CloudDeletedFileInfo LoadProtectedDbConfig()
        {
            return null;
        }

        public void StoreProtectedDbConfig(CloudDeletedFileInfo config)
        {
        }

        /// <summary>
        /// Records are accepted and dropped; nothing is validated, not even null.
        /// </summary>
        public void Write(IReadOnlyCollection<IProtectRecord> records)
        {
        }

        public IFingerprintReader OpenFingerprintReader()
        {
            return new NullFingerprintReader();
        }

        public IFingerprintWriter OpenFingerprintWriter()
        {
            return new NullFingerprintWriter();
        }

        public IProtectRepositoryCleaner OpenCleaner()
        {
            return new NullProtectRepositoryCleaner();
        }

        /// <summary>
        /// Reports zero files, consistent with both Read overloads yielding nothing.
        /// </summary>
        public long GetFilesCount()
        {
            return 0;
        }

        public void Write(IReadOnlyCollection<Fingerprint> fingerprints)
        {
        }

        /// <summary>
        /// Returns zero deleted entries whatever toDelete, toSkip or vacuum hold; toSkip may be
        /// omitted.
        /// </summary>
        public int Delete(IReadOnlyCollection<string> toDelete, IReadOnlyCollection<string> toSkip = null, bool vacuum = true)
        {
            return 0;
        }

        /// <summary>
        /// Like the other delete methods, this reports zero removed entries regardless of the
        /// ignoreDeletedByPolicies flag.
        /// </summary>
        public int DeleteFiles(IReadOnlyCollection<string> files, bool ignoreDeletedByPolicies, bool vacuum = true)
        {
            return 0;
        }

        public int DeleteFilesInsideFolders(IReadOnlyCollection<string> folders, bool ignoreDeletedByPolicies, bool vacuum = true)
        {
            return 0;
        }
        
        public void Vacuum()
        {
        }

        public void ClearCache()
        {
        }

        public int DeleteFilesInsideFoldersRecursive(IReadOnlyCollection<string> folders, bool vacuum = true)
        {
            return 0;
        }

        /// <summary>
        /// yield break makes this an iterator, so callers receive an empty sequence rather than
        /// null and can enumerate it directly.
        /// </summary>
        public IEnumerable<Fingerprint> Read()
        {
            yield break;
        }

        /// <summary>
        /// The units argument is never enumerated, so a lazy sequence passed in is not evaluated.
        /// </summary>
        public IEnumerable<Fingerprint> Read(IEnumerable<DataUnit> units)
        {
            yield break;
        }

        /// <summary>
        /// Read returns null for every path, meaning no record exists for that file.
        /// </summary>
        private sealed class NullProtectRepositoryReader : IProtectRepositoryReader
        {
            public IProtectRecord Read(string path)
            {
                return null;
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Write drops the history records, and ResetMoveToCloudNotificationDate reports that zero
        /// rows were reset for any folder.
        /// </summary>
        private sealed class NullProtectRepositoryWriter : IProtectRepositoryWriter
        {
            public void Write(IReadOnlyCollection<IProtectRecord> historyRecords)
            {
            }

            public int ResetMoveToCloudNotificationDate(string folder)
            {
                return 0;
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// ReadData, Read and ReadWithCache return null for every unit. ReadAll, ReadFilesOlderThan
        /// and ReadFilesBetween yield empty sequences whatever day bounds are passed.
        /// </summary>
        private sealed class NullFingerprintReader : IFingerprintReader
        {
            public void Dispose()
            {
            }

            public RetentionPolicyFingerprintData ReadData(DataUnit unit)
            {
                return null;
            }

            public Fingerprint Read(DataUnit unit)
            {
                return null;
            }

            public Fingerprint ReadWithCache(DataUnit unit)
            {
                return null;
            }

            public IEnumerable<RetentionPolicyFingerprintData> ReadAll()
            {
                yield break;
            }

            public IEnumerable<RetentionPolicyFingerprintData> ReadFilesOlderThan(int days)
            {
                yield break;
            }

            public IEnumerable<RetentionPolicyFingerprintData> ReadFilesBetween(int olderThan, int youngerThan)
            {
                yield break;
            }
        }

        /// <summary>
        /// The fingerprint writer discards every batch it is given, and its Dispose does nothing.
        /// </summary>
        private sealed class NullFingerprintWriter : IFingerprintWriter
        {
            public void Dispose()
            {
            }

            public void Write(IReadOnlyCollection<Fingerprint> fingerprints)
            {
            }
        }

        /// <summary>
        /// Mirrors the outer delete methods, returning zero for every call, but without a vacuum
        /// parameter.
        /// </summary>
        private sealed class NullProtectRepositoryCleaner : IProtectRepositoryCleaner
        {
            public void Dispose()
            {
            }

            public int Delete(IReadOnlyCollection<string> toDelete, IReadOnlyCollection<string> toSkip = null)
            {
                return 0;
            }

            public int DeleteFiles(IReadOnlyCollection<string> files, bool ignoreDeletedByPolicies)
            {
                return 0;
            }

            public int DeleteFilesInsideFolders(IReadOnlyCollection<string> folders, bool ignoreDeletedByPolicies)
            {
                return 0;
            }

            public int DeleteFilesInsideFoldersRecursive(IReadOnlyCollection<string> folders)
            {
                return 0;
            }
        }
    }
}
