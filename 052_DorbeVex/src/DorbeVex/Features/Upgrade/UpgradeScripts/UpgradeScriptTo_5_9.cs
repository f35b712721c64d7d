/*
 * Brings the storage database to 5.9 when it reports an older version. It adds seven BackupSession
 * columns, each only when missing, so a rerun after a partial failure adds just what is left. It
 * then runs UpdateBadFlsHashes, which takes paths from per-version XML files, and finally rewrites
 * DtStart and DtFinish of every backup session. The column step must come first because
 * UpdateSessionDates reads DtStart and DtCreated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using VALSAFEN.Client.Core.DB;

using DorbeVex.Common.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_9 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_9(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        protected override Version Version => new Version(5, 9);

        protected override void RunImpl()
        {
            if (StorageDbVersion() >= Version)
            {
                return;
            }

            // Each ALTER is guarded by ColumnExists because SQLite has no ADD COLUMN IF NOT
            // EXISTS.
            if (!StorageDb.ColumnExists(@"BackupSession", "BackupSessionStats"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD BackupSessionStats VARCHAR NULL");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD BackupSessionStats VARCHAR NULL"
                    , new object[] { });
            }

            if (!StorageDb.ColumnExists(@"BackupSession", "IsRestoreTest"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD IsRestoreTest INTEGER NOT NULL DEFAULT 0");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD IsRestoreTest INTEGER NOT NULL DEFAULT 0"
                    , new object[] { });
            }

            if (!StorageDb.ColumnExists(@"BackupSession", "StateCode"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD StateCode INTEGER NOT NULL DEFAULT 0");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD StateCode INTEGER NOT NULL DEFAULT 0"
                    , new object[] { });
            }

            if (!StorageDb.ColumnExists(@"BackupSession", "DtStart"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD DtStart DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00.000'");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD DtStart DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00.000'"
                    , new object[] { });
            }

            if (!StorageDb.ColumnExists(@"BackupSession", "DtCreated"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD DtCreated DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00.000'");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD DtCreated DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00.000'"
                    , new object[] { });
            }

            if (!StorageDb.ColumnExists(@"BackupSession", "DtFinish"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD DtFinish DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00.000'");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD DtFinish DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00.000'"
                    , new object[] { });
            }

            if (!StorageDb.ColumnExists(@"BackupSession", "Resume"))
            {
                Program.Log.Debug(@"ALTER TABLE BackupSession ADD Resume TEXT");
                StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupSession ADD Resume TEXT"
                    , new object[] { });
            }

            UpdateBadFlsHashes();
            UpdateSessionDates();
        }

        /// <summary>
        /// Reads every session and updates the rows one by one; UpdateSessionDate logs a failing
        /// row without stopping the others.
        /// </summary>
        private void UpdateSessionDates()
        {
            IReadOnlyCollection<DatabaseRow> rows 
                = StorageDb.ExecuteQuery(@"SELECT * FROM BackupSession", new object[] { });
            foreach (DatabaseRow databaseRow in rows)
            {
                UpdateSessionDate(databaseRow);
            }
        }

        /// <summary>
        /// DtFinish is set from DtCreated and DtStart from itself, both passed through ToLocalTime,
        /// which treats values of unspecified kind as UTC. For example, 08:00 UTC on a UTC+3
        /// machine is written back as 11:00. Id is read after the dates, so if a date fails to
        /// read, the logged Id is still empty.
        /// </summary>
        private void UpdateSessionDate(DatabaseRow d)
        {
            string id = string.Empty;
            try
            {
                DateTime dtFinish = d.As<DateTime>("DtCreated").ToLocalTime();
                DateTime dtStart = d.As<DateTime>("DtStart").ToLocalTime();
                id = d.As<string>("Id");
                ExecuteNonQueryNamed(@"UPDATE BackupSession SET DtStart=$DtStart, DtFinish=$DtFinish WHERE Id=$Id ;"
                    , new object[]{dtStart, dtFinish, id});
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex, $"{nameof(UpgradeScriptTo_5_9)}: UpdateSessionDate(DatabaseRow d) BackupSession.Id [{{0}}]", id);
            }
        }

        /// <summary>
        /// Fills empty BadFlsHash values with the local F/L/S path from the version files
        /// </summary>
        private void UpdateBadFlsHashes()
        {
            try
            {
                // Maps each Versioning.Version text to its IdVersioning. A repeated Version text
                // makes ToDictionary throw; the catch below logs it and the whole BadFlsHash step
                // is skipped.
                IReadOnlyCollection<DatabaseRow> rows
                    = StorageDb.ExecuteQuery(@"SELECT * FROM Versioning", new object[] { });
                Dictionary<string, long> d
                    = rows.ToDictionary(r => r.As<string>("Version"), r => r.As<long>("IdVersioning"));

                // Versions with an XML file but no matching node get no entry, so both update
                // methods leave their rows alone.
                Dictionary<long, string> rr = ReadLjPaths(d);
                rows = StorageDb.ExecuteQuery(@"SELECT * FROM VersioningAgent", new object[] { });
                foreach (DatabaseRow databaseRow in rows)
                {
                    UpdateVersioningAgent(databaseRow, rr);
                }
                rows = StorageDb.ExecuteQuery(@"SELECT * FROM VersioningServer", new object[] {});
                foreach (DatabaseRow databaseRow in rows)
                {
                    UpdateVersioningServer(databaseRow, rr);
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error("UpgradeScriptTo_5_9.UpdateBadFlsHashes() ", ex);
            }
        }

        /// <summary>
        /// Skips rows that already have a BadFlsHash or whose IdVersioning has no path; errors are
        /// logged per row, so the loop continues.
        /// </summary>
        private void UpdateVersioningServer(DatabaseRow d, Dictionary<long, string> dd)
        {
            try
            {
                long idVersioning = d.As<long>("IdVersioning");
                string id = d.As<string>("Id");
                string badFlsHash1a = d.As<string>("BadFlsHash");

                if (!string.IsNullOrEmpty(badFlsHash1a))
                {
                    return;
                }

                if (!dd.ContainsKey(idVersioning))
                {
                    return;
                }

                ExecuteNonQueryNamed(
                    $@"UPDATE VersioningServer SET BadFlsHash = $BadFlsHash WHERE IdVersioning=$IdVersioning AND Id = $Id ;"
                    , new object[] { dd[idVersioning], idVersioning, id });
            }
            catch (Exception ex)
            {
                Program.Log.Error("UpdateVersioningServer(DatabaseRow d, Dictionary<long, string> dd) VersioningServer.BadFlsHash update - error : ", ex);
            }
        }

        /// <summary>
        /// The column reads here sit outside the try. A failure there reaches the catch in
        /// UpdateBadFlsHashes, which stops the remaining agent rows and the whole VersioningServer
        /// pass.
        /// </summary>
        private void UpdateVersioningAgent(DatabaseRow d, Dictionary<long, string> dd)
        {
            long idVersioning = d.As<long>("IdVersioning");
            string os = d.As<string>("OS");
            string version = d.As<string>("AgentVersion");

            if (!dd.ContainsKey(idVersioning))
            {
                return;
            }

            string badFlsHash1a = d.As<string>("BadFlsHash");

            if (!string.IsNullOrEmpty(badFlsHash1a))
            {
                return;
            }

            try
            {
                StorageDb.ExecuteNonQuery(
                        $@"UPDATE VersioningAgent SET BadFlsHash = $BadFlsHash WHERE IdVersioning=$IdVersioning AND OS = $OS AND Version = $Version ;"
                        , new object[] { dd[idVersioning], idVersioning, os, version })
                        ;
            }
            catch (Exception ex)
            {
                Program.Log.Error("UpdateVersioningAgent(DatabaseRow d, Dictionary<long, string> dd) VersioningAgent.BadFlsHash update - error : ", ex);
            }
        }

        /// <summary>
        /// For each version, looks for Version_&lt;version&gt;.xml in the common application data
        /// folder. A missing file maps the id to the system temp path. A file without an LJ element
        /// of Type F/L/S and Location Local adds no entry. Otherwise the first matching Path's text
        /// is used. Malformed XML makes Load throw, which ends the whole step in
        /// UpdateBadFlsHashes.
        /// </summary>
        private Dictionary<long, string> ReadLjPaths(Dictionary<string, long> d)
        {
            Dictionary<long, string> result = new Dictionary<long, string>();
            foreach (KeyValuePair<string, long> keyValuePair in d)
            {
                string fileName = $@"{this.CommonApplicationDataFolder}\Version_{keyValuePair.Key}.xml";
                if (!File.Exists(fileName))
                {
                    result.Add(keyValuePair.Value, Path.GetTempPath());
                    continue;
                }
                // With XmlResolver set to null, Load does not fetch external resources referenced
                // by the file.
                XmlDocument xmlDocument = new XmlDocument { XmlResolver = null };
                xmlDocument.Load(fileName);
                XmlNode xmlNode = xmlDocument.DocumentElement.SelectSingleNode("/Version/LJ[Type=\"F/L/S\" and Location=\"Local\"]/Path");
                if (xmlNode == null)
                {
                    continue;
                }
                result.Add(keyValuePair.Value, xmlNode.InnerText);
            }

            return result;
        }
    }
}
