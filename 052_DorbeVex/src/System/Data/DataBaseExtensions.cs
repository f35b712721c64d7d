/*
 * Extends IDbConnection with a conditional SQLite VACUUM that runs only when the database's
 * reclaimable free pages reach a size threshold, with an optional callback invoked just before
 * compaction.
 */
using System;
using System.Data;
using VALSAFEN.Client.Core.DB;

namespace System.Data
{
    static class DataBaseExtensions
    {
        /// <summary>
        /// 100 × 1024 × 1024 bytes, which is 100 MiB.
        /// </summary>
        private const long MinVacuumFileSize = 104857600L;

        public static void VacuumIfNeed(this IDbConnection conn, Action onSqliteDbNeedToBeCompacted = null)
        {
            Guard.AgainstNull(conn, nameof(conn));
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "PRAGMA freelist_count;";
                long free = DatabaseRow.CastTo<long>(cmd.ExecuteScalar());
                // Returns without reading the page size or compacting when no free pages exist.
                if (free == 0)
                {
                    return;
                }
                cmd.CommandText = "PRAGMA page_size;";
                long pageSize = DatabaseRow.CastTo<long>(cmd.ExecuteScalar());
                // For example, 30000 free pages × 4096 bytes gives 122,880,000 bytes, which leads
                // to a vacuum, while 20000 × 4096 gives 81,920,000 bytes, which returns.
                var freeBytes = free * pageSize;
                if (freeBytes < MinVacuumFileSize)
                {
                    return;
                }
                onSqliteDbNeedToBeCompacted?.Invoke();
                cmd.CommandText = "VACUUM;";
                cmd.ExecuteNonQuery();
            }
        }
    }
}
