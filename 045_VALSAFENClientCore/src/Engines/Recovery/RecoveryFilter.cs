/*
 * Holds recovery search criteria: a file-name substring, a size range in KB and a date range. It
 * turns them into three matching forms: a SQL condition with ? placeholders, the ordered values
 * for those placeholders, and an in-memory predicate for local backup records. All three test the
 * same conditions under the same rules, so the n-th placeholder from SqlQuery lines up with the
 * n-th value from SqlParams. Default values mean "no limit" and add no condition. Equality and
 * hashing cover all five criteria.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Alphaleonis.Win32.Filesystem;

using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class RecoveryFilter
    {
        public DateTime DateFrom { get; } = DateTime.MinValue;

        public DateTime DateTo { get; } = DateTime.MaxValue;

        /// <summary>
        /// Together with FileSizeInKbFrom, which defaults to 0, this default means no size
        /// condition.
        /// </summary>
        public long FileSizeInKbTo { get; } = long.MaxValue;

        public string FileName { get; } = string.Empty;

        public RecoveryFilter()
        {
        }

        public RecoveryFilter(string fileName, long fileSizeInKbFrom, long fileSizeInKbTo, DateTime dateFrom, DateTime dateTo)
        {
            FileName = fileName;
            FileSizeInKbFrom = fileSizeInKbFrom;
            FileSizeInKbTo = fileSizeInKbTo;
            // A real DateFrom is truncated to midnight, so the whole start day matches. DateTo
            // keeps its time, and a default DateTo becomes MaxValue, meaning no upper bound.
            DateFrom = dateFrom == DateTime.MinValue ? dateFrom : dateFrom.Date;
            DateTo = dateTo == default(DateTime) ? DateTime.MaxValue : dateTo;
        }

        public RecoveryFilter Copy()
        {
            return new RecoveryFilter(FileName, FileSizeInKbFrom, FileSizeInKbTo, DateFrom, DateTo);
        }
        
        public long FileSizeInKbFrom { get; }

        /// <summary>
        /// Value order must match the placeholders SqlQueryBuilder emits. An override of one needs
        /// a matching override of the other.
        /// </summary>
        public virtual IEnumerable<object> SqlParams
        {
            get
            {
                var sqlParams = new List<object>();
                if (DateFrom != DateTime.MinValue.Date)
                {
                    sqlParams.Add(DateFrom);
                }

                // An upper date only counts when it is already in the past; a future DateTo or
                // MaxValue adds nothing.
                if (DateTo < DateTime.Now)
                {
                    sqlParams.Add(DateTo);
                }

                if (!string.IsNullOrEmpty(FileName))
                {
                    // Wrapped in % so that LIKE matches the name anywhere, as a substring.
                    sqlParams.Add("%" + FileName + "%");
                }

                // Equal bounds mean an exact size, including 0 to 0. Otherwise both bounds are
                // exclusive: from 10 to 100 adds 10 and 100 for "fileSize > ?" and "fileSize < ?".
                if (FileSizeInKbFrom == FileSizeInKbTo)
                {
                    sqlParams.Add(FileSizeInKbFrom);
                }
                else
                {
                    if (FileSizeInKbFrom > 0)
                    {
                        sqlParams.Add(FileSizeInKbFrom);
                    }

                    if (FileSizeInKbTo != long.MaxValue)
                    {
                        sqlParams.Add(FileSizeInKbTo);
                    }
                }

                return sqlParams;
            }
        }

        /// <summary>
        /// The prefix goes before each column name; for example, prefix "t." with a date-from and a
        /// name gives "t.fileDate &gt;= ? AND t.fileName LIKE ?". A default filter returns an empty
        /// string.
        /// </summary>
        public string SqlQuery(string prefix = "")
        {
            var sb = new StringBuilder();
            SqlQueryBuilder(sb, prefix);
            return sb.ToString();
        }

        /// <summary>
        /// Each active condition wraps the previous predicate, which it captures in a local first,
        /// so every condition must hold. The comparisons mirror the SQL: inclusive dates and
        /// exclusive sizes, after BytesToKB converts the record's byte size.
        /// </summary>
        public Func<LocalBackupRecoveryData, bool> CreatePredicateForLocalBackup()
        {
            Func<LocalBackupRecoveryData, bool> predicate = _ => true;
            if (DateFrom != DateTime.MinValue.Date)
            {
                predicate = it => it.BackupDate >= DateFrom;
            }

            if (DateTo < DateTime.Now)
            {
                var firstPredicate = predicate;
                predicate = it => it.BackupDate <= DateTo && firstPredicate(it);
            }

            if (!string.IsNullOrEmpty(FileName))
            {
                var firstPredicate = predicate;
                // Only the leaf name of the path is compared, case-insensitively under the
                // invariant culture.
                predicate = it => Path.GetFileName(it.FilePath).Contains(FileName, StringComparison.InvariantCultureIgnoreCase) && firstPredicate(it);
            }

            if (FileSizeInKbFrom == FileSizeInKbTo)
            {
                var firstPredicate = predicate;
                predicate = it => it.FileSize.BytesToKB() == FileSizeInKbFrom && firstPredicate(it);
            }
            else
            {
                if (FileSizeInKbFrom > 0)
                {
                    var firstPredicate = predicate;
                    predicate = it => it.FileSize.BytesToKB() > FileSizeInKbFrom && firstPredicate(it);
                }

                if (FileSizeInKbTo != long.MaxValue)
                {
                    var firstPredicate = predicate;
                    predicate = it => it.FileSize.BytesToKB() < FileSizeInKbTo && firstPredicate(it);
                }
            }

            return predicate;
        }

        protected virtual void SqlQueryBuilder(StringBuilder sb, string prefix = "")
        {
            if (DateFrom != DateTime.MinValue.Date)
                ApplyFilter(sb, prefix + "fileDate >= ?");

            if (DateTo < DateTime.Now)
                ApplyFilter(sb, prefix + "fileDate <= ?");

            if (!string.IsNullOrEmpty(FileName))
                ApplyFilter(sb, prefix + "fileName LIKE ?");

            if (FileSizeInKbFrom == FileSizeInKbTo)
                ApplyFilter(sb, prefix + "fileSize = ?");
            else
            {
                if (FileSizeInKbFrom > 0)
                    ApplyFilter(sb, prefix + "fileSize > ?");

                if (FileSizeInKbTo != long.MaxValue)
                    ApplyFilter(sb, prefix + "fileSize < ?");

            }

        }

        /// <summary>
        /// Joins conditions with " AND ", adding it only when something has already been written.
        /// </summary>
        protected void ApplyFilter(StringBuilder sb, string queryPart)
        {
            if (sb.Length > 0)
                sb.Append(" AND ");

            sb.Append(queryPart);
        }

        public bool Equals(RecoveryFilter other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Equals(other.FileName, FileName) && other.FileSizeInKbTo == FileSizeInKbTo
                && other.FileSizeInKbFrom == FileSizeInKbFrom && other.DateTo.Equals(DateTo)
                && other.DateFrom.Equals(DateFrom);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact RecoveryFilter type, so a derived instance never compares equal
            // through this overload; the typed overload has no such check.
            if (obj.GetType() != typeof(RecoveryFilter))
                return false;

            return Equals((RecoveryFilter)obj);
        }

        public override int GetHashCode()
        {
            // Combines the same five fields that Equals compares, using a multiply-by-397 and XOR
            // chain; unchecked lets the product wrap on overflow.
            unchecked
            {
                var result = FileName != null ? FileName.GetHashCode() : 0;
                result = (result * 397) ^ FileSizeInKbTo.GetHashCode();
                result = (result * 397) ^ FileSizeInKbFrom.GetHashCode();
                result = (result * 397) ^ DateTo.GetHashCode();
                result = (result * 397) ^ DateFrom.GetHashCode();
                return result;
            }
        }
    }
}
