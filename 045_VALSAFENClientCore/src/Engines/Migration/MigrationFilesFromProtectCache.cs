using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using DorbeVex.Common.DB;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// The backup cache on the machine, <c>ProtectFile.db</c>, read as the list of files the
    /// account has backed up.
    /// </summary>
    public sealed class MigrationFilesFromProtectCache : IMigrationDiffSource
    {
        /// <summary>
        /// The format name this source declares; consumers read the rows with the header in
        /// RowHeader.
        /// </summary>
        public const string FormatName = "paths";

        /// <summary>The Windows path separator, which is what a UNC path uses.</summary>
        private const char PathSeparator = '\\';

        /// <summary>
        /// Every recorded file that has not been deleted.
        /// </summary>
        private const string KnownFilesSql =
            "\nSELECT fld.folderPath AS folderPath,\n       fls.fileName AS fileName\nFROM ProtectedFolders fld\nJOIN ProtectedFiles fls ON fls.folderId = fld.id\nWHERE fls.deleteDate IS NULL\nORDER BY fls.folderId, fls.fileName";

        /// <summary>
        /// Owned by the caller, which opens it; this class only reads from it.
        /// </summary>
        private readonly IDatabase _protectDb;
        private readonly PathKeyNormalizer _normalizer;

        public MigrationFilesFromProtectCache(IDatabase protectDb, PathKeyNormalizer normalizer)
        {
            _protectDb = Guard.AgainstNull(protectDb, "protectDb");
            _normalizer = Guard.AgainstNull(normalizer, "normalizer");
        }

        /// <summary>
        /// The format this declares.
        /// </summary>
        public string Format
        {
            get { return FormatName; }
        }

        /// <summary>The header the CSV of <see cref="FormatName"/> is read with.</summary>
        public string RowHeader
        {
            get { return "path,sizeBytes,modifyDateUtc"; }
        }

        /// <summary>
        /// Rows come lazily in folder id then file name order, so the query runs only as the result
        /// is enumerated, and each row is read as it is reached.
        /// </summary>
        public IEnumerable<MigrationKnownFile> Enumerate(string systemName)
        {
            // The cache is not scoped to a system, so systemName is not used here.
            foreach (DatabaseRow row in _protectDb.ExecuteReader(KnownFilesSql))
            {
                string folderPath = row.As<string>("folderPath");
                string fileName = row.As<string>("fileName");
                // A row with no folder or no file name cannot form a path, so it is dropped rather
                // than emitted as a half path.
                if (string.IsNullOrEmpty(folderPath) || string.IsNullOrEmpty(fileName))
                    continue;

                // The normalized key is emitted as both the raw and the key cell.
                string key = _normalizer.Normalize(folderPath + PathSeparator + fileName);
                // The key goes through the CSV escape before it is written, so a path that holds a
                // comma or a quote keeps to one cell.
                yield return new MigrationKnownFile(key, MigrationCsv.Escape(key));
            }
        }

        /// <summary>
        /// The cache keeps no size or date bounds, so none are offered.
        /// </summary>
        public MigrationSourceMaxima Maxima()
        {
            return MigrationSourceMaxima.None;
        }
    }
}
