/*
 * Picks server database backup sets on the remote recovery store that fall outside retention and
 * hands them to DeleteProcessor. ApplyRetentionPolicy runs only when the database allows
 * retention, announces it, calls Retent and turns any exception into an error notification. Retent
 * refreshes the recovery service, finds this machine's system by name, walks to the Exchange or
 * SQL database unit, and selects expired backup folders either by keeping only the newest or by a
 * day count, using dates parsed from folder names.
 */
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public class RetentionPolicyManager : Logged<RetentionPolicyManager>
    {
        /// <summary>
        /// Get backups that are passed the retention period.
        /// Retention period is since last successful backup.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="retentionDays"></param>
        /// <returns></returns>
        public IList<DataUnit> GetExpiredData(DataUnit database, Int64 retentionDays)
        {
            Guard.AgainstNull(database, "database");
            try
            {
                // The cutoff is midnight retentionDays days back: run at 15:00 on the 10th with 7
                // days, it is 00:00 on the 3rd, so a folder dated the 2nd is older but one dated
                // 01:00 on the 3rd is not.
                var periodEndDate = DateTime.Now.AddDays(-retentionDays).Date;
                var folders = database.Children().ToList();
                var renderFolders = new List<DataUnit>();
                DataUnit lastSuccessfullyBackup = null;
                // Tracks the newest folder; the start value is DateTime.MinValue and the
                // comparison is strict, so on equal dates the folder seen first stays newest.
                var lastBackupDate = default(DateTime);
                for (var i = 0; i < folders.Count; i++)
                {
                    var folder = folders[i];
                    
                    // A name that fails to parse throws; the catch below then returns null for the
                    // whole database and nothing is deleted.
                    var folderBackupDate = GetBackupDateFrom(folder.Name);
                    if (folderBackupDate > lastBackupDate)
                    {
                        lastSuccessfullyBackup = folder;
                        lastBackupDate = folderBackupDate;
                    }
                    if (folderBackupDate < periodEndDate)
                    {
                        // An old folder qualifies only if every child name also predates the
                        // cutoff; a folder with no children qualifies, since All is true on an
                        // empty set.
                        if (folder.Children().All(inc => GetBackupDateFrom(inc.Name) < periodEndDate))
                        {
                            renderFolders.Add(folder);
                        }
                    }
                }

                // 不允许删除最新一次备份, 避免增量或差异只备份了几百字节, 随后删除了
                // 之前所有的文件, 把增量和差异的那几百字节当做基础文件, 就有点儿太无语了.
                renderFolders.Remove(lastSuccessfullyBackup);

                return renderFolders;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to purge expired exchange data.");
                // Null means failure, and Retent skips deletion when it gets null.
                return null;
            }
        }

        public IList<DataUnit> GetExpiredData(DataUnit database)
        {
            Guard.AgainstNull(database, "database");
            try
            {
                // Keep-latest rule: sort by parsed date, newest first, and return all but the
                // first; folders dated the 1st, 2nd and 3rd give the 2nd and 1st, and a single
                // folder gives an empty list.
                return database.Children()
                               .OrderByDescending(folder => GetBackupDateFrom(folder.Name))
                               .Skip(1)
                               .ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to purge expired exchange data.");
                return null;
            }
        }

        private static DateTime GetBackupDateFrom(String name)
        {
            try
            {
                // Tries the first 19 characters against the format with seconds, then on
                // FormatException strips _FULL and _LOGS and parses without seconds. For example,
                // 2021-03-05_0230PM_FULL fails the first try because PM lands in the seconds
                // field, and the second try gives 14:30 on 5 March 2021.
                return DateTime.ParseExact(name.Substring(0, "yyyy-MM-dd_hhmmsstt".Length),
                                    "yyyy-MM-dd_hhmmsstt", CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return DateTime.ParseExact(name.Replace("_FULL", "").Replace("_LOGS", ""),
                                    "yyyy-MM-dd_hhmmtt", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Remove backups passed the retention policy period.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="session"></param>
        private static void Retent(ServerDatabase database, IBackupSession session)
        {
            // The loop repeats only after a CommunicationException while the internet is down;
            // every other path returns, breaks or throws.
            while (true)
            {
                try
                {
                    RecoveryService.TryRefresh(session.Account, TimeSpan.FromSeconds(10), 3);

                    // The remote system is matched case-insensitively on this machine's name; no
                    // match logs a warning and deletes nothing.
                    var machineName = Environment.MachineName;
                    var remoteData = new RecoveryStore().GetSystems()
                                                        .FirstOrDefault(sys => sys.Name.Equals(machineName, StringComparison.OrdinalIgnoreCase));
                    if (remoteData == null)
                    {
                        StaticLog.Warn("Couldn't find recovery system [{0}]", machineName);
                        return;
                    }
                    DataUnit serverDatabaseUnit = null;
                    // Exchange databases sit directly under the system and SQL databases under
                    // their server unit; any other backup option leaves the unit null and ends at
                    // the warning below.
                    switch (session.BackupOption)
                    {
                        case BackupOption.IsMSExchange:
                            serverDatabaseUnit = remoteData.Children().FirstOrDefault(db => db.Name.Equals(database.Name, StringComparison.OrdinalIgnoreCase));
                            break;
                        case BackupOption.IsMSSql:
                            var serverDataUnitDb = remoteData.Children()
                                                             .FirstOrDefault(db => db.Name
                                                                                     .Equals(database.ServerUnit.Name, 
                                                                                     StringComparison.OrdinalIgnoreCase));
                            if (serverDataUnitDb != null)
                            {
                                serverDatabaseUnit = serverDataUnitDb
                                                        .Children()
                                                        .FirstOrDefault(db => db.Name
                                                                                .Equals(database.Name, 
                                                                                StringComparison.OrdinalIgnoreCase));
                            }
                            break;
                    }

                    
                    if (serverDatabaseUnit == null)
                    {
                        StaticLog.Warn("Couldn't find Server Database [{0}\\{1}] in System [{2}]", database.ServerUnit.Name, database.Name, machineName);
                        return;
                    }

                    var expiredData = database.RetentionPolicyKeepLatest
                        ? new RetentionPolicyManager().GetExpiredData(serverDatabaseUnit)
                        : new RetentionPolicyManager().GetExpiredData(serverDatabaseUnit, database.RetentionPolicyDays);
                    // Null from a failed selection skips deletion; an empty list is still passed
                    // on.
                    if (expiredData != null)
                    {
                        new DeleteProcessor(Environment.MachineName, expiredData.ToArray(), new ProtectRepository(DB.DB.ProtectSync())).Delete();
                    }

                    break;
                }
                catch (CommunicationException)
                {
                    // retry once the internet is up again
                    if (!InternetService.IsUp)
                    {
                        // Waits on InternetService with the session's termination token, then
                        // repeats the whole pass from the refresh; if the internet counts as up,
                        // the exception is rethrown instead.
                        StaticLog.Debug("waiting internet...");
                        InternetService.Wait(session.BackupTerminationToken);
                        StaticLog.Debug("internet is up...");
                        continue;
                    }

                    throw;
                }
            }
        }

        public static void ApplyRetentionPolicy(ServerDatabase database, IBackupSession session)
        {
            // Nothing happens, not even the announcement, unless CanRetent allows it.
            if (database.CanRetent())
            {
                session.Bus.Event<Events.Notifications.Info>().Raise(Resources.RetentionPolicyManager_ApplyRetentionPolicy_Applying_retention_policy___);

                try
                {
                    Retent(database, session);
                }
                catch (Exception ex)
                {
                    // Failures are reported on the bus with the exception message and not
                    // rethrown, so the caller carries on.
                    session.Bus.Event<Events.Notifications.Error>().Raise(string.Format(Resources.RetentionPolicyManager_ApplyRetentionPolicy_Failed_to_apply_retention_policy___0_, ex.Message));
                }
            }
        }
    }
}
