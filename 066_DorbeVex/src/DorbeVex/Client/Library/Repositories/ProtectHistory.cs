/*
 * Reads the newest backup time recorded across the ProtectHistory and ProtectedFiles tables,
 * optionally limited to paths matching a LIKE pattern, and deletes per-path rows when paths leave
 * a file set. The static Sync compares two Fileset objects and hands two path lists to a private
 * Sync; Remove reaches the same private Sync with an empty second list. All deletes for one call
 * run inside a single transaction on a new connection, and VACUUM runs once that connection is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common.DB;
using DorbeVex.Common.DB.Schemas;

namespace DorbeVex.Client.Library.Repositories
{
    public class ProtectHistory : IProtectHistory
    {
        private static readonly object _protectHistoryQueryLock = new object();

        public ProtectHistory()
        {
        }

        /// <summary>
        /// Gets the last backup date.
        /// </summary>
        /// <returns>DateTime value of the last backup date (if available).</returns>
        public DateTime? GetLastBackupDate()
        {
            IDatabase database = DB.Protect();

            // The UNION yields one row per table, each named by the first SELECT's column, and
            // the latest of those rows is taken; UNION also collapses equal maxima into one row.
            var rows = database.ExecuteQuery("SELECT MAX(sesDateTime) FROM ProtectHistory UNION SELECT MAX(filesBackedUpWhen) FROM ProtectedFiles", new object[0]);

            if (!rows.Any())
                return null;

            var date = rows.Select(row => row.As<DateTime>("MAX(sesDateTime)")).Max();

            // A DateTime.MinValue result is reported as null, so callers never receive that value
            // as a real backup date.
            return date == DateTime.MinValue ? (DateTime?)null : date;
        }

        /// <summary>
        /// Same query as the parameterless overload, with both SELECTs filtered by the same LIKE
        /// pattern.
        /// </summary>
        public DateTime? GetLastBackupDate(string patternLike)
        {
            IDatabase database = DB.Protect();

            // Doubling single quotes keeps the pattern inside the SQL literal: "O'Neil%" becomes
            // "O''Neil%". A null pattern is formatted as an empty string, giving LIKE ''.
            var escapedPattern = patternLike == null ? null : patternLike.Replace("'", "''");

            var rows = database.ExecuteQuery(string.Format("SELECT MAX(sesDateTime) FROM ProtectHistory WHERE localPathToFile LIKE '{0}' UNION SELECT MAX(filesBackedUpWhen) FROM ProtectedFiles WHERE filePath LIKE '{0}'", escapedPattern), new object[0]);

            if (!rows.Any())
                return null;

            var date = rows.Select(row => row.As<DateTime>("MAX(sesDateTime)")).Max();

            return date == DateTime.MinValue ? (DateTime?)null : date;
        }

        /// <summary>
        /// Both arguments are required. Each previous include that current no longer includes goes
        /// into the first list, and the paths current still includes under those items go into the
        /// second list.
        /// </summary>
        public static void Sync(Fileset previous, Fileset current)
		{
            if(previous == null)
                throw new ArgumentNullException("previous");

            if(current == null)
                throw new ArgumentNullException("current");

            // Iterate through all the PREVIOUS INCLUDES and find the ones that no longer exist in CURRENT
            var toDelete =
                previous
                    .GetIncludes()
                    .Where(include => !current.IsIncluded(include))
                    .ToArray();

            var protectToDelete = new List<string>(); // The files that remain after protecting with 'current'. (its not the same as the deleted files!)
            foreach (var previousItem in toDelete)
                protectToDelete.AddRange(current.GetIncludes(previousItem));

            Sync(toDelete, protectToDelete.ToArray());
		}

        /// <summary>
        /// Passing an empty second list makes shouldProtect false, so only the per-path delete
        /// steps run.
        /// </summary>
        public void Remove(string[] toDelete)
        {
            Sync(toDelete, new string[0]);
        }

        private static void Sync(string[] toDelete, string[] protectToDelete)
        {
            if(toDelete == null)
                throw new ArgumentNullException("toDelete");
            
            // Returning here skips opening a connection and skips the VACUUM.
            if(toDelete.Any() == false)
                return; // Nothing to do

            // Empty array can still mean that we should clear the ProtectedFile table.
            var shouldProtect = protectToDelete != null && protectToDelete.Any(); 

            IDatabase database = DB.Protect();

            using (var connection = database.NewConnection())
            {
                using (var command = connection.CreateCommand())
                {
                    // The connection is opened before BeginTransaction, which needs an open
                    // connection.
                    connection.Open();

                    using (var transaction = connection.BeginTransaction())
                    {
                        // Delete references in Protect History
                        if (shouldProtect)
                        {
                            // The table is named temp and is created on the same command inside
                            // the transaction.
                            string createTemp = DbSchemaProtect.NewProtectedFilesTableSql("temp");
                            command.CommandText = createTemp;
                            database.ExecuteNonQuery(command);

                            // The command text is set once and reused for every path in the loop
                            // below.
                            command.CommandText = @"INSERT INTO temp (filePath) VALUES (@filePath);";
                            foreach (var filePath in protectToDelete)
                                database.ExecuteNonQuery(command, string.Format("@filePath = {0}", filePath), filePath);

                            foreach (var filePath in protectToDelete)
                                database.ExecuteNonQuery(command, string.Format("DELETE FROM ProtectHistory WHERE localPathToFile = {0}", filePath), string.Format("DELETE FROM ProtectedFiles WHERE filePath = {0}", filePath));
                        }

                        // This text replaces the temp-table statements, so both loops below run
                        // with it for every path in toDelete.
                        command.CommandText = @"DELETE FROM ProtectHistory WHERE localPathToFile = @filePath;";
                            
                        foreach (var filePath in toDelete)
                            database.ExecuteNonQuery(command, string.Format("@filePath = {0}", filePath), filePath);

                        foreach (var filePath in toDelete)
                            database.ExecuteNonQuery(command, string.Format("DELETE FROM ProtectHistory WHERE localPathToFile = {0}", filePath), string.Format("DELETE FROM ProtectedFiles WHERE filePath = {0}", filePath));

                        // Move protected to protected history
                        if (shouldProtect)
                        {
                            // Clears the temp rows before the commit, still inside the
                            // transaction.
                            command.CommandText = @"DELETE FROM temp";
                            database.ExecuteNonQuery(command);
                        }

                        // Nothing is kept until this point; leaving the using block through an
                        // exception disposes the transaction without a commit.
                        transaction.Commit();
                    }
                }
            }

            // VACUUM runs after the transaction and connection are disposed, because it cannot run
            // inside an open transaction.
            database.ExecuteNonQuery("VACUUM");
        }
    }
}
