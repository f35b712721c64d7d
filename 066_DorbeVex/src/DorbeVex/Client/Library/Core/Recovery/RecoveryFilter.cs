/*
 * Narrows a recovery listing by backup date range, file-name substring and file size in KB. The
 * same filter yields either a SQL WHERE fragment with positional '?' placeholders plus its
 * parameter list, or an in-memory predicate over LocalBackupRecoveryData. All three outputs test
 * the same conditions in the same order, so each emitted placeholder lines up with a parameter.
 * Instances are immutable after construction; Copy rebuilds one through the public constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Alphaleonis.Win32.Filesystem;

using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedContext;

namespace DorbeVex.Client.Library.Core.Recovery
{
    public class RecoveryFilter
    {
        /// <summary>
        /// Despite the DEFAULT names, these two fields hold the active lower and upper size bounds;
        /// the parameterless constructor leaves them at 0 and long.MaxValue, which disables size
        /// filtering.
        /// </summary>
        private readonly long FILE_SIZE_KB_FROM_DEFAULT = 0;
        private readonly DateTime fDateFrom = DateTime.MinValue;
        private readonly DateTime fDateTo = DateTime.MaxValue;
        private readonly long FILE_SIZE_KB_TO_DEFAULT = long.MaxValue;
        private readonly string fileName = string.Empty;

        public RecoveryFilter() { }

        public RecoveryFilter(string fileName, long fileSizeInKbFrom, long fileSizeInKbTo, DateTime dateFrom, DateTime dateTo)
        {
            this.fileName = fileName;
            FILE_SIZE_KB_FROM_DEFAULT = fileSizeInKbFrom;
            FILE_SIZE_KB_TO_DEFAULT = fileSizeInKbTo;
            // A minimum DateFrom means no lower bound; any other value is truncated to midnight,
            // so the whole starting day is included.
            fDateFrom = dateFrom == DateTime.MinValue ? dateFrom : dateFrom.Date;
            // An unset DateTo (default DateTime, equal to MinValue) becomes MaxValue, meaning no
            // upper bound rather than matching nothing.
            fDateTo = dateTo == new DateTime() ? DateTime.MaxValue : dateTo;
        }

        public RecoveryFilter Copy()
        {
            return new RecoveryFilter(FileName, FileSizeInKbFrom, FileSizeInKbTo, DateFrom, DateTo);
        }

        public DateTime DateFrom
        {
            get { return fDateFrom; }
        }

        public DateTime DateTo
        {
            get { return fDateTo; }
        }

        public long FileSizeInKbFrom
        {
            get { return FILE_SIZE_KB_FROM_DEFAULT; }
        }

        public long FileSizeInKbTo
        {
            get { return FILE_SIZE_KB_TO_DEFAULT; }
        }

        public string FileName
        {
            get { return fileName; }
        }


        /// <summary>
        /// Parameters come out in the same order as the '?' placeholders that SqlQueryBuilder
        /// writes, and under the same conditions; any new condition must be added to both at the
        /// same position.
        /// </summary>
        public virtual IEnumerable<object> SqlParams
        {
            get
            {
                List<object> queryParams = new List<object>();

                if (DateFrom != DateTime.MinValue.Date)
                    queryParams.Add(DateFrom);
                // Checked against the current clock, so a DateTo later than now adds no parameter.
                if (DateTo < DateTime.Now)
                    queryParams.Add(DateTo);
                if (!string.IsNullOrEmpty(FileName))
                    queryParams.Add("%" + this.FileName + "%");
                // Equal bounds ask for an exact size. With the defaults (0 and long.MaxValue), the
                // else branch runs and adds nothing; with 10 and 100, both 10 and 100 are added.
                if (FileSizeInKbFrom == FileSizeInKbTo)
                {
                    queryParams.Add(FileSizeInKbFrom);
                }
                else
                {
                    if (FileSizeInKbFrom > 0)
                        queryParams.Add(FileSizeInKbFrom);
                    if (FileSizeInKbTo != long.MaxValue)
                        queryParams.Add(FileSizeInKbTo);
                }

                return queryParams;
            }

        }


        /// <summary>
        /// The prefix is put before each clause, not once before the whole string; the result has
        /// no leading WHERE, and an empty filter gives an empty string.
        /// </summary>
        public string SqlQuery(string prefix = "")
        {
            StringBuilder sb = new StringBuilder();
            SqlQueryBuilder(sb, prefix);
            return sb.ToString();
        }

        /// <summary>
        /// Starts from a predicate that accepts everything and wraps it once per active condition;
        /// each wrapper captures the previous delegate, so the final predicate is the AND of all
        /// the checks.
        /// </summary>
        public Func<LocalBackupRecoveryData, bool> CreatePredicateForLocalBackup()
        {
            Func<LocalBackupRecoveryData, bool> predicate = delegate (LocalBackupRecoveryData p)
                                                                {
                                                                    return true;
                                                                };

            if (DateFrom != DateTime.MinValue.Date)
            {
                predicate = delegate(LocalBackupRecoveryData p)
                                {
                                    return p.BackupDate >=  DateFrom;
                                };
            }
            if (DateTo < DateTime.Now)
            {
                var previousPredicate = predicate;
                predicate = delegate(LocalBackupRecoveryData p)
                                {
                                    return (p.BackupDate <= DateTo) && previousPredicate(p);
                                };
            }
            if (!string.IsNullOrEmpty(FileName))
            {
                var previousPredicate = predicate;
                predicate = delegate(LocalBackupRecoveryData p)
                                {
                                    // Only the file-name part of FilePath is matched, ignoring
                                    // case, unlike the SQL form, which matches the whole path.
                                    return Path.GetFileName(p.FilePath).Contains(FileName, StringComparison.InvariantCultureIgnoreCase) &&
                                            previousPredicate(p);
                                };
            }
            if (FileSizeInKbFrom == FileSizeInKbTo)
            {
                var previousPredicate = predicate;
                predicate = delegate(LocalBackupRecoveryData p)
                                {
                                    return p.FileSize.BytesToKB(false) == FileSizeInKbFrom &&
                                           previousPredicate(p);
                                };
            }
            else
            {
                if (FileSizeInKbFrom > 0)
                {
                    var previousPredicate = predicate;
                    predicate = delegate(LocalBackupRecoveryData p)
                                    {
                                        // Both size bounds are exclusive: with From 10, a file of
                                        // exactly 10 KB is rejected, matching the SQL '>' and '<'.
                                        return p.FileSize.BytesToKB(false) > FileSizeInKbFrom && previousPredicate(p);
                                    };
                }
                if (FileSizeInKbTo != long.MaxValue)
                {
                    var previousPredicate = predicate;
                    predicate = delegate(LocalBackupRecoveryData p)
                                    {
                                        return p.FileSize.BytesToKB(false) < FileSizeInKbTo && previousPredicate(p);
                                    };
                }
            }
            return predicate;
        }

        /// <summary>
        /// Virtual so a subclass can emit different clauses; it must then override SqlParams to
        /// keep the placeholder order in step.
        /// </summary>
        protected virtual void SqlQueryBuilder(StringBuilder sb, string prefix = "")
        {
            if (DateFrom != DateTime.MinValue.Date)
                ApplyFilter(sb, prefix + " ? <= BackupDateLocal ");
            if (DateTo < DateTime.Now)
                ApplyFilter(sb, prefix + " ? >= BackupDateLocal ");
            if (!string.IsNullOrEmpty(FileName))
                ApplyFilter(sb, prefix + " FilePath LIKE ? COLLATE NOCASE ");
            if (FileSizeInKbFrom == FileSizeInKbTo)
            {
                // Sizes are stored in bytes, so the KB parameter is multiplied by 1024 in SQL; for
                // example, 10 KB compares against 10240.
                ApplyFilter(sb, prefix + " FileSize = (? * 1024) ");
            }
            else
            {
                if (FileSizeInKbFrom > 0)
                    ApplyFilter(sb, prefix + " FileSize > (? * 1024) ");
                if (FileSizeInKbTo != long.MaxValue)
                    ApplyFilter(sb, prefix + " FileSize < (? * 1024) ");
            }
        }

        /// <summary>
        /// Joins clauses with AND only after the first one, so the fragment never starts with a
        /// dangling AND.
        /// </summary>
        protected void ApplyFilter(StringBuilder sb, string queryPart)
        {
            if (sb.Length > 0)
            {
                sb.Append(" AND ");
            }
            sb.Append(queryPart);
        }

        public bool Equals(RecoveryFilter other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Compares all five bounds after normalization, so two filters built from the same day
            // at different times of day have equal DateFrom values.
            return Equals(other.FileName, FileName) && other.FileSizeInKbTo == FileSizeInKbTo && other.FileSizeInKbFrom == FileSizeInKbFrom &&
                   other.DateTo.Equals(DateTo) && other.DateFrom.Equals(DateFrom);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check makes a subclass instance never equal to a base RecoveryFilter,
            // even with the same bounds.
            if (obj.GetType() != typeof (RecoveryFilter)) return false;
            return Equals((RecoveryFilter) obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-by-397 mixing wrap around on overflow instead of
            // throwing, and the fields combined are the same ones that Equals compares.
            unchecked
            {
                int result = (FileName != null ? FileName.GetHashCode() : 0);
                result = (result * 397) ^ FileSizeInKbTo.GetHashCode();
                result = (result * 397) ^ FileSizeInKbFrom.GetHashCode();
                result = (result * 397) ^ DateTo.GetHashCode();
                result = (result * 397) ^ DateFrom.GetHashCode();
                return result;
            }
        }
    }
}
