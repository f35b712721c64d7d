/*
 * Discovers database servers and their databases from the components a VSS writer reports, and
 * reconciles them with the database states kept in a repository; subclasses supply the
 * writer-specific rules. GetServers walks the database components and groups the selectable ones
 * into ServerUnit objects by instance name and named flag. It loads or creates each database
 * record, enriches it with PowerShell details fetched lazily and reused within the walk, and sums
 * the sizes of its files. MergeWithSelectedDatabases then adds saved, selected databases that VSS
 * no longer reports. LoadDatabasesForBackup filters that result to the selected databases, and
 * SaveForBackup writes each database's state back; the VSS object is disposed with the manager.
 */
using Alphaleonis.Win32.Filesystem;
using Alphaleonis.Win32.Vss;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.Contracts.Shared;
using Operations;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using LogLevel = Operations.Logger.LogLevel;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core
{
    /// <summary>
    /// Subclasses supply the writer name, which databases to ignore, where component files live,
    /// and how PowerShell details are fetched and applied.
    /// </summary>
    public abstract class ServerManager : Logged, IDisposable
    {
        /// <summary>
        /// Both dependencies are required; Guard rejects a null for either one.
        /// </summary>
        protected ServerManager(IVssBackup vss, ServerRepository repository)
        {
            Guard.AgainstNull(vss, "vss");
            Guard.AgainstNull(repository, "repository");

            Repository = repository;
            Vss = vss;
        }

        protected abstract string ServerComponentName { get; }

        /// <summary>
        /// True means a selectable component's own file lists belong to its database; false means
        /// the files sit on non-selectable components whose logical path contains the database ID,
        /// and they are measured from there.
        /// </summary>
        protected abstract bool FilesAreStoredInDatabaseComponent { get; }

        public abstract string WriterName { get; }

        public IVssBackup Vss { get; }

        public ServerRepository Repository { get; }

        protected abstract bool IgnoreDatabase(string databaseName);

        protected abstract PSExchangeObj[] GetExchangePowerShellDetails();

        protected abstract bool SetPowerShellInfoDetails(PSExchangeObj[] psExchangeInfo, ServerDatabase db);

        public abstract IEnumerable<ServerDatabase> SetActualBackupDates(IEnumerable<ServerDatabase> databases);

        public abstract IList<ServerDatabase> GetKnownDatabases();

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the VSS object whatever the disposing flag is.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Vss != null) Vss.Dispose();
        }
        #endregion Dispose

        public IEnumerable<ServerUnit> GetServers()
        {
            using (var tracker = this.Operation())
            {
                // Selectable components sort first, so every database is already in the databases
                // list before any non-selectable component searches that list by DatabaseID;
                // captions then order the components within each group.
                var vssComponents = Vss.GetComponents()
                    .OrderByDescending(c => c.Selectable).ThenBy(c => c.Caption).ToList();

                var servers = new List<ServerUnit>();
                var databases = new List<ServerDatabase>();

                // Runs before the loop, so unknown instance types are updated before any record is
                // loaded.
                CheckUnknownState(vssComponents);

                PSExchangeObj[] psExchangeInfo = null;

                foreach (var component in vssComponents.Where(item => item.Type == VssComponentType.DatabaseComponent))
                {
                    if (component.Selectable)
                    {
                        bool isNamed;
                        string serverName = GetServerName(component.LogicalPath, out isNamed);
                        tracker.Info("Server name: [{0}], Is Named: [{1}]", serverName, isNamed);

                        // Matching needs the name case-insensitively and the same named flag, so
                        // "SQL01" named and "sql01" unnamed become two separate units.
                        var server = servers.Find(s => s.Name.Equals(serverName, StringComparison.InvariantCultureIgnoreCase) && s.IsNamedInstance == isNamed);
                        if (server == null)
                        {
                            server = new ServerUnit(serverName, isNamed);
                            servers.Add(server);
                        }

                        // The caption is preferred; a null or empty caption falls back to the
                        // component name.
                        string dbName = string.IsNullOrEmpty(component.Caption) ? component.ComponentName : component.Caption;

                        if (!IgnoreDatabase(dbName))
                        {
                            // The record is keyed by component name, server name and named flag,
                            // and carries any saved selection state.
                            var db = Repository.LoadOrCreateServerDatabase(component.ComponentName, dbName, server.Name, isNamed);

                            //To ensure that we don't call the exchange powershell object multiple times we need to 
                            //hold the object once per call to the method. But if it's always retrieved we skip this step.
                            if (psExchangeInfo == null) psExchangeInfo = GetExchangePowerShellDetails();
                            SetPowerShellInfoDetails(psExchangeInfo, db);

                            // Recovery databases are loaded and enriched but never added to the
                            // server or the list, and are not measured in this branch.
                            if (db.IsRecoveryDB == false)
                            {
                                server.Add(db);
                                databases.Add(db);
                                tracker.Info("Database name: [{0}], Database id: [{1}]", db.Name, db.DatabaseID);
                                //On System the instance replica does not have any files attached to it, but the instance database does
                                //On Exchange the instance replica has the files, but the instance database has none
                                //So if the setting is set to false we do the measuring of each instance database in the naming instance replica!
                                if (FilesAreStoredInDatabaseComponent)
                                {
                                    MeasureDatabase(component, db);
                                }
                            }
                        }
                    }
                    else
                    {
                        //If the instance name is named with the DatabaseID that doesn't contain space.
                        //Then move the instance database to the naming instance replica! This also handles the recovery databases.
                        if (!FilesAreStoredInDatabaseComponent)
                        {
                            var aComponent = component;
                            // A component matches a database when "\" plus its DatabaseID appears
                            // anywhere in the logical path, ignoring case; for example, DatabaseID
                            // "abc1" matches "Host\ABC1\Replica". The first match in list order
                            // wins.
                            var db = databases.Find(s => aComponent.LogicalPath.IndexOf("\\" + s.DatabaseID,
                                StringComparison.OrdinalIgnoreCase) != -1);
                            // A component that matches no database is skipped without being
                            // measured.
                            if (db != null) MeasureDatabase(component, db);
                        }
                    }
                }

                //merge with databases not found on servers
                MergeWithSelectedDatabases(servers, databases, psExchangeInfo);

                return servers;
            }
        }

        private void MergeWithSelectedDatabases(List<ServerUnit> servers, List<ServerDatabase> databases, PSExchangeObj[] psExchangeInfo)
        {
            using (this.Operation())
            {
                foreach (var server in servers)
                {
                    // Loads the saved, selected databases for this server name and named flag.
                    foreach (var loadedDb in Repository.LoadSelectedServerDatabases(server.Name, server.IsNamedInstance))
                    {
                        //current state is newer
                        if (!server.Databases.Any(db => String.Compare(db.DatabaseID, loadedDb.DatabaseID, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            // VSS did not report this database in the current walk, so it is kept
                            // but marked offline.
                            loadedDb.Offline = true;
                            server.Add(loadedDb);
                            databases.Add(loadedDb);
                            //To ensure that we don't call the exchange powershell object multiple times we need to 
                            //hold the object once per call to the method. But if it's always retrieved we skip this step.
                            if (psExchangeInfo == null) psExchangeInfo = GetExchangePowerShellDetails();
                            SetPowerShellInfoDetails(psExchangeInfo, loadedDb);
                        }
                    }

                    // ToArray copies the selection, so removing children does not change the
                    // sequence being enumerated. This also drops unselected databases that were
                    // marked offline because measuring them failed.
                    foreach (var serverDatabase in server.Databases.Where(db => !db.SelectedForBackup && db.Offline).ToArray())
                    {
                        server.RemoveChild(serverDatabase.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Everything after the last backslash is the name, and any backslash marks a named
        /// instance: "SQLEXPRESS" gives "SQLEXPRESS", unnamed, while "HOST\SQLEXPRESS" gives
        /// "SQLEXPRESS", named.
        /// </summary>
        protected virtual string GetServerName(string componentPath, out bool isNamed)
        {
            isNamed = componentPath.Contains(@"\");
            return componentPath.Split(Path.DirectorySeparatorChar).Last();
        }

        private void CheckUnknownState(IEnumerable<IVssWMComponent> vssComponents)
        {
            // Does nothing unless the repository reports an unknown instance state.
            if (!Repository.HasUnknownInstanceState()) return;

            // Derives the name and named flag inline with the base rule, so overrides of
            // GetServerName do not affect this step.
            foreach (var c in vssComponents.Where(c => c.Type == VssComponentType.DatabaseComponent && c.Selectable).OrderBy(c => c.LogicalPath))
            {
                var serverName = c.LogicalPath.Split(Path.DirectorySeparatorChar).Last();
                var isNamed = c.LogicalPath.Contains(@"\");
                var dbName = string.IsNullOrEmpty(c.Caption) ? c.ComponentName : c.Caption;

                if (!IgnoreDatabase(dbName))
                    Repository.UpdateUnknownInstanceType(serverName, dbName, isNamed);
            }
        }
        
        /// <summary>
        /// Sizes for all three file lists are summed before any file is added, and Size is updated
        /// last. A failure in either step leaves Size unchanged, logs the error and marks the
        /// database offline. Size grows with +=, so a database measured from several components
        /// sums them.
        /// </summary>
        private void MeasureDatabase(IVssWMComponent component, ServerDatabase serverDatabase)
        {
            using (var tracker = this.Operation())
            {
                try
                {
                    long totalSize = 0;
                    totalSize += CalculateTotalSize(component.Files);
                    totalSize += CalculateTotalSize(component.DatabaseFiles);
                    totalSize += CalculateTotalSize(component.DatabaseLogFiles);

                    AddFilesToDatabase(serverDatabase, component.Files);
                    AddFilesToDatabase(serverDatabase, component.DatabaseFiles);
                    AddFilesToDatabase(serverDatabase, component.DatabaseLogFiles);

                    serverDatabase.Size += totalSize;

                    if (Log.IsInfoEnabled)
                    {
                        Log.Info("Calculating size for: [{0}], total calculated: [{1}]", serverDatabase.Name, serverDatabase.Size);
                    }
                }
                catch (Exception ex)
                {
                    tracker.Error(ex);
                    serverDatabase.Offline = true;
                }
            }
        }

        /// <summary>
        /// Returns false by default; subclasses may override it to report failed databases.
        /// </summary>
        public virtual bool IsDatabaseFailed(string dbName)
        {
            return false;
        }

        /// <summary>
        /// Each call runs a full discovery through GetServers, including the repository loads and
        /// merges.
        /// </summary>
        public IList<ServerDatabase> LoadDatabasesForBackup()
        {
            var databases = new List<ServerDatabase>();

            var servers = GetServers();
            if (servers != null)
            {
                foreach (var server in servers)
                {
                    // Keeps only the databases that are selected for backup, including offline
                    // ones added by the merge.
                    databases.AddRange(server.Children().Cast<ServerDatabase>().Where(db => db.SelectedForBackup));
                }
            }

            return databases;
        }

        private void AddFilesToDatabase(ServerDatabase db, IEnumerable<VssWMFileDescriptor> items)
        {
            foreach (VssWMFileDescriptor file in items)
            {
                db.AddFile(file.Path, file.FileSpecification);
            }
        }

        private long CalculateTotalSize(IEnumerable<VssWMFileDescriptor> items)
        {
            long totalSize = 0;

            foreach (VssWMFileDescriptor p in items)
            {
                // Lists the files in the descriptor's directory that match its specification
                // pattern; for example, "*.edb" sums the lengths of every .edb file there.
                var files = Directory.GetFiles(p.Path, p.FileSpecification);
                totalSize += files.Sum(file => new FileInfo(file).Length);
            }

            return totalSize;
        }

        public virtual void SaveForBackup(IEnumerable<ServerUnit> servers)
        {
            // A null argument saves nothing.
            if (servers == null) return;

            foreach (ServerUnit server in servers)
            {
                // OfType skips any child that is not a ServerDatabase; each database's state is
                // saved one by one.
                foreach (ServerDatabase serverDatabase in server.Children().OfType<ServerDatabase>())
                {
                    if (Log.IsInfoEnabled) Log.Info("Saving {0} database state. Name: [{1}], SelectedForBackup: [{2}]",
                        ServerComponentName, serverDatabase.Name, serverDatabase.SelectedForBackup);
                    Repository.SaveServerDatabaseState(serverDatabase);
                }
            }
        }
    }
}
