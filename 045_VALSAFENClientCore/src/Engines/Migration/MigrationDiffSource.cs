using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// What a migration diff source knows about one file it is recorded as backing up.
    /// <see cref="Path"/> is in the comparison form (see <see cref="PathKeyNormalizer"/>);
    /// <see cref="Identity"/> is what the source names the file by in the artifact's rows.
    /// </summary>
    public sealed class MigrationKnownFile
    {
        public MigrationKnownFile(string path, string identity)
        {
            Path = path;
            Identity = identity;
        }

        public string Path { get; }

        public string Identity { get; }
    }

    /// <summary>
    /// Where a source has backed up to as highest.
    /// </summary>
    public sealed class MigrationSourceMaxima
    {
        public MigrationSourceMaxima(string vlistPkMax, string deltaPkMax)
        {
            VlistPkMax = vlistPkMax;
            DeltaPkMax = deltaPkMax;
        }

        public string VlistPkMax { get; }

        public string DeltaPkMax { get; }

        public static readonly MigrationSourceMaxima None = new MigrationSourceMaxima(null, null);
    }

    /// <summary>
    /// CSV helpers for the migration artifacts.
    /// </summary>
    public static class MigrationCsv
    {
        public const string NoFacts = "-1";

        public static string Escape(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            if(value.IndexOfAny(NeedQuoting) < 0)
            {
                return value;
            }

            // Double quotes are doubled and the whole value wrapped: a,"b becomes "a,""b".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        public static string ToEpochSeconds(System.DateTime value)
        {
            // Times that are not UTC, unspecified ones included, are converted as local time
            // before subtracting.
            var utc = value.Kind == System.DateTimeKind.Utc ? value : value.ToUniversalTime();

            // The cast truncates toward zero, so fractions of a second are dropped.
            return ((long)(utc - Epoch).TotalSeconds).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static readonly System.DateTime Epoch =
            new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        private static readonly char[] NeedQuoting = new[] { ',', '"', '\n', '\r' };
    }

    /// <summary>
    /// Diff source reading the machine's own recovery data catalogue. Files are named by their
    /// <c>vlistpk</c> and <c>deltapk</c>.
    /// </summary>
    public sealed class MigrationFilesFromRecoveryData : IMigrationDiffSource
    {
        public const string FormatName = "version-keys";

        public string Format => FormatName;

        public string RowHeader => "vlistpk,deltapk,sizeBytes,modifyDateUtc";

        /// <summary>
        /// Joins <c>Folders.folderPath</c> and <c>Files.fileName</c> into a path.
        /// </summary>
        private const char PathSeparator = '\\';

        /// <summary>
        /// One row per file name in a folder of the given system; with the <c>MAX</c> aggregate the
        /// other columns come from the row with the latest <c>fileDate</c>.
        /// </summary>
        private const string KnownFilesSql = @"
SELECT fld.folderPath AS folderPath,
       fls.fileName AS fileName,
       fls.vlistpk AS vlistpk,
       fls.deltapk AS deltapk,
       MAX(fls.fileDate) AS fileDate
FROM Folders fld
JOIN Files fls ON fls.folderId = fld.folderId
WHERE fld.sysName = ?
GROUP BY fls.folderId, fls.fileName
ORDER BY fls.vlistpk";

        private const string RecoverMaxSql = "SELECT vlistpkMax, deltapkMax FROM RecoverMax";

        /// <param name="recoveryDb">The recovery data database.</param>
        /// <param name="normalizer">Brings the catalogue's paths into the comparison form.</param>
        public MigrationFilesFromRecoveryData(Client.Core.DB.IDatabase recoveryDb, PathKeyNormalizer normalizer)
        {
            _recoveryDb = Guard.AgainstNull(recoveryDb, nameof(recoveryDb));
            _normalizer = Guard.AgainstNull(normalizer, nameof(normalizer));
        }

        public IEnumerable<MigrationKnownFile> Enumerate(string systemName)
        {
            foreach(var row in _recoveryDb.ExecuteReader(KnownFilesSql, systemName))
            {
                var folderPath = row.As<string>("folderPath");
                var fileName = row.As<string>("fileName");
                var vlistpk = row.As<string>("vlistpk");

                // A row with no folder, name or vlistpk is skipped and is not counted as a known
                // file.
                if(string.IsNullOrEmpty(folderPath) || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(vlistpk))
                {
                    continue;
                }

                // A missing deltapk becomes an empty column, so every identity still has two
                // columns.
                var deltapk = row.As<string>("deltapk") ?? string.Empty;

                //  The identity has the same shape whether there is a deltapk or not.
                yield return new MigrationKnownFile(
                    _normalizer.Normalize(folderPath + PathSeparator + fileName),
                    vlistpk + "," + deltapk);
            }
        }

        public MigrationSourceMaxima Maxima()
        {
            var row = _recoveryDb.ExecuteQueryOne(RecoverMaxSql);

            if(row == null)
            {
                // An empty RecoverMax table gives empty maxima columns in the info document.
                return MigrationSourceMaxima.None;
            }

            return new MigrationSourceMaxima(row.As<string>("vlistpkMax"), row.As<string>("deltapkMax"));
        }

        private readonly Client.Core.DB.IDatabase _recoveryDb;
        private readonly PathKeyNormalizer _normalizer;
    }
}
