/*
 * Represents one backup storage attached to a computer with the BackupServer role, and keeps its
 * settings in an SDK-owned JalderiaStorageInfo record. Most settings live in that record's
 * properties hashtable, keyed by the JalderiaStorageProperty name. SetStoragePropertyValue marks
 * the object dirty. Update writes a dirty record to the directory through StorageManager, Refresh
 * reads it back, and Add registers a new one. Every record replaced through the StorageInfo setter
 * drops the cached catalogs and backup server and clears the dirty flag. The live storage handle
 * comes from the backup server's storage attendant component; a temporary storage is opened
 * read-only and released by Dispose or by Add. Network share addresses are split into a server
 * part, kept in the connection parameter, and a path part, kept in the address field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.ObjectModel.Directory;
using Jalderia.ObjectModel.StorageAttendant;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Tasks;
using Computer = Jalderia.Sdk.Directory.Computer;
using StorageMediumType = Jalderia.Common.JalderiaStorageMediumType;
using Jalderia.Base.Tracing;
using IntegrityCheckMode = Jalderia.Common.CheckIntegrityMode;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Provides instruments for managing storage objects.
    /// </summary>
    public abstract class Storage : DirectoryObject, IDisposable
    {
        /// <summary>
        /// True for a storage built before registration. While it is set, the handle is opened
        /// through the temporary attendant, TempStorageId opens it on demand, and Add tolerates a
        /// non-empty id. Add clears it after the directory accepts the record.
        /// </summary>
        internal bool IsTemporary;
        //the copy of storage data is owned by SDK
        protected JalderiaStorageInfo storageInfo;
        /// <summary>
        /// Cached owner computer. The StorageInfo setter resets it, and the BackupServer getter
        /// then looks it up again by computerId.
        /// </summary>
        Computer backupServer;

        /// <summary>
        /// Lazily built by Catalogs and reset whenever StorageInfo is replaced, so catalogs always
        /// belong to the current record.
        /// </summary>
        CatalogCollection catalogs;

        /// <summary>
        /// Cached storage handle, filled by JalderiaStorage or TempStorageId and cleared by
        /// DeleteTemporaryStorage so that the next access opens it again.
        /// </summary>
        IJalderiaStorage jalderiaStorage;
        /// <summary>
        /// Out value of GetTemporaryStorage. Disposing it releases the temporary storage, and only
        /// DeleteTemporaryStorage does that.
        /// </summary>
        IDisposable temporaryStorageHandler;

        static Storage()
        {
            // Runs once per type, before the first use of Storage, and passes this type to
            // AddRaisedProperties.
            AddRaisedProperties(typeof(Storage));
        }

        /// <summary>
        /// Use this constructor to make temporary storage object
        /// </summary>
        /// <param name="backupServer"></param>
        /// <param name="address"></param>
        /// <param name="mediumType"></param>
        internal Storage(Computer backupServer, string address, JalderiaStorageMediumType mediumType, bool isTemporary, JalderiaStorageInfo storageInfo)
            : base(backupServer.Infrastructure)
        {
            if (backupServer == null)
            {
                throw new ArgumentNullException("backupServer");
            }

            // Only a computer holding the BackupServer role can own a storage. The same check
            // guards LocateStorage.
            if (!backupServer.Roles.ContainsById(ComputerRoleId.BackupServer))
            {
                throw new ArgumentException("Computer must has BackupServer role");
            }

            this.IsTemporary = isTemporary;

            this.backupServer = backupServer;
            this.storageInfo = storageInfo;

            // A share path is split by ParseNetworkPath. For example, @"\\srv\share\a\b" yields
            // "srv\share" and "a\b", so the connection server becomes @"\\srv\share" and the
            // address becomes "a\b". The Address getter joins them back together.
            if (mediumType == JalderiaStorageMediumType.NetworkFileShare)
            {
                // A blank share address removes any connection parameter and leaves an empty path.
                // Add rejects such a storage because Address is then blank.
                if (string.IsNullOrWhiteSpace(address))
                {
                    ClearStoragePropertyValue(JalderiaStorageProperty.JalderiaNetworkConnectionParam);
                    this.storageInfo.address = string.Empty;
                }
                else
                {
                    var locationParams = Storage.ParseNetworkPath(address);

                    SetStoragePropertyValue(JalderiaStorageProperty.JalderiaNetworkConnectionParam, new JalderiaNetworkConnectionParam()
                    {
                        server = @"\\" + locationParams.FirstOrDefault(),
                    });                    

                    this.storageInfo.address = locationParams.Last();
                }
            }
            else
            {
                // For the other medium types the address is stored as given, with null turned into
                // an empty string.
                this.storageInfo.address = address ?? string.Empty;
            }

            // The computer id links the record to its backup server. The BackupServer getter uses
            // it to find the computer again after a record is replaced.
            this.storageInfo.computerId = backupServer.Id;
            this.storageInfo.mediumType = mediumType;
            // The flag is ORed in, so any role bits already in the passed record are kept.
            this.storageInfo.role |= JalderiaStorageRole.Primary; // primary storage by default
        }

        ~Storage()
        {
            // The finalizer releases the temporary storage handle if Dispose was never called.
            Dispose(false);
        }

        /// <summary>
        /// Gets or sets the storage network address (read-write).
        /// </summary>
        public string Address
        {
            get
            {
                lock (this)
                {
                    // For a share, the full path is rebuilt from the connection server and the
                    // stored path. @"\\srv\share" plus "a\b" gives @"\\srv\share\a\b"; with an
                    // empty path only the server part is returned.
                    if (this.storageInfo.mediumType == JalderiaStorageMediumType.NetworkFileShare)
                    {
                        var serverInfo = this.GetStoragePropertyValue<JalderiaNetworkConnectionParam>(JalderiaStorageProperty.JalderiaNetworkConnectionParam);
                        var storagePath = this.storageInfo.address;

                        return serverInfo.server + (string.IsNullOrEmpty(storagePath) ? string.Empty : @"\" + storagePath);
                    }
                    else
                    {
                        return this.storageInfo.address;
                    }
                }
            }
            // The setter does nothing. The address is only written by the constructor and by
            // records assigned through StorageInfo.
            private set { }//init in constructor
        }

        /// <summary>
        /// Gets whether the underlying storage can be accessed.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                try
                {
                    // A registered storage is looked up on the backup server on every read, and
                    // the result is not kept in jalderiaStorage. A temporary storage is opened once
                    // and then reused. Any exception, including one from a missing backup server,
                    // is reported as false.
                    var storage = IsTemporary ? JalderiaStorage : InitializeJalderiaStorage();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// If storage is in unmounted state, asynchronous mounting operation may be started. This method returns Task object which represents this operation or returns null otherwise.
        /// </summary>
        public Task MountTask
        {
            get
            {
                Task task;
                // The storage attendant is asked on every read. A temporary storage never yields a
                // task. A registered one yields a task only when the attendant reports that
                // mounting has started.
                GetStorageImmediately(out task);

                return task;
            }
        }

        /// <summary>
        /// Gets the backup server affiliation (read-only).
        /// </summary>
        public Computer BackupServer
        {
            get
            {
                lock (this)
                {
                    // The lookup runs while the field is null, which is the case after
                    // construction with a record swap or after StorageInfo is replaced. If no
                    // computer matches computerId, null is returned and the lookup repeats on the
                    // next read. Monitor locks are reentrant, so the inner lock on the same object
                    // does not block.
                    if (this.backupServer == null)
                    {
                        lock (this)
                        {
                            this.backupServer = this.Infrastructure.Computers.FirstOrDefault(comp => comp.Id == this.StorageInfo.computerId);
                        }
                    }

                    return this.backupServer;
                }
            }
        }

        /// <summary>
        /// Gets or sets the logical path to the storage catalog (read-write).
        /// </summary>
        [RaisedProperty()]
        public string Catalog
        {
            get
            {
                lock (this)
                {
                    return this.GetStoragePropertyValue<string>(JalderiaStorageProperty.Catalog);
                }
            }
            set
            {
                lock (this)
                {
                    // A null or whitespace value removes the entry, and the getter then returns
                    // null. Unlike SetStoragePropertyValue, ClearStoragePropertyValue leaves
                    // IsDirty unchanged.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        this.ClearStoragePropertyValue(JalderiaStorageProperty.Catalog);
                    }
                    else
                    {
                        this.SetStoragePropertyValue<string>(JalderiaStorageProperty.Catalog, value);
                    }
                }
                // Change notification is raised after the lock is released, as in the other
                // setters.
                this.NotifyPropertyChanged("Catalog");
            }
        }

        /// <summary>
        /// Gets the set of available catalogs (read-only).
        /// </summary>
        [RaisedProperty]
        public CatalogCollection Catalogs
        {
            get
            {
                lock (this)
                {
                    // One collection is kept per record. The StorageInfo setter drops it, so the
                    // next read builds a fresh one bound to this storage.
                    if (this.catalogs == null)
                    {
                        this.catalogs = new CatalogCollection(this);
                    }
                    return this.catalogs;
                }
            }
        }

        /// <summary>
        /// Space information of underlying storage medium
        /// </summary>
        public Jalderia.ObjectModel.DataStorage.StorageSpaceInfo SpaceInfo
        {
            get
            {
                // Opens the storage handle on first use through JalderiaStorage. The cast throws
                // InvalidCastException if the handle does not provide space information.
                return ((Jalderia.ObjectModel.DataStorage.IStorageSpaceProvider)this.JalderiaStorage).GetStorageSpaceInfo();
            }
        }

        /// <summary>
        /// Gets or sets FreeSpaceLimit
        /// </summary>
        [RaisedProperty]
        public StorageFreeSpaceLimit FreeSpaceLimit
        {
            get
            {
                lock (this)
                {
                    // An unset limit returns the default value of StorageFreeSpaceLimit. The
                    // setter marks the object dirty, and Update persists the change.
                    return this.GetStoragePropertyValue<StorageFreeSpaceLimit>(JalderiaStorageProperty.FreeSpaceLimit);
                }
            }
            set
            {
                lock (this)
                {
                    this.SetStoragePropertyValue<StorageFreeSpaceLimit>(JalderiaStorageProperty.FreeSpaceLimit, value);
                }
                this.NotifyPropertyChanged("FreeSpaceLimit");
            }
        }

        /// <summary>
        /// Gets the unique identifier of the storage object in the directory (read-only).
        /// </summary>
        [RaisedProperty]
        public Guid Id
        {
            get
            {
                lock (this)
                {
                    // Guid.Empty means the storage is not registered in the directory. Remount,
                    // Refresh and Update reject it, and Add requires it unless the storage is
                    // temporary.
                    return this.storageInfo.id;
                }
            }
        }

        /// <summary>
        /// Gets the type of the medium, where the storage is created.
        /// </summary>
        [RaisedProperty]
        public StorageMediumType MediumType
        {
            get
            {
                // Read without taking the lock. The value is set by the constructor and changes
                // only when the record is replaced.
                return this.storageInfo.mediumType;
            }
        }

        /// <summary>
        /// Gets or sets the archiving policy based on age of indexes (read-write). Setting the value to TimeSpan.Zero means unlimited lifetime retention policy.
        /// </summary>
        [RaisedProperty()]
        public TimeSpan LifetimeRetention
        {
            get
            {
                lock (this)
                {
                    // An unset entry reads as TimeSpan.Zero, which the summary treats as unlimited
                    // retention.
                    return this.GetStoragePropertyValue<TimeSpan>(JalderiaStorageProperty.LifetimeRetention);
                }
            }
            set
            {
                lock (this)
                {
                    this.SetStoragePropertyValue<TimeSpan>(JalderiaStorageProperty.LifetimeRetention, value);
                }
                this.NotifyPropertyChanged("LifetimeRetention");
            }
        }

        /// <summary>
        /// Gets or sets the archiving policy based on maximum number of sessions (read-write).
        /// </summary>
        [RaisedProperty()]
        public bool MaxSessionCountRetention
        {
            get
            {
                lock (this)
                {
                    // An unset entry reads as false.
                    return this.GetStoragePropertyValue<bool>(JalderiaStorageProperty.MaxSessionCountRetention);
                }
            }
            set
            {
                lock (this)
                {
                    this.SetStoragePropertyValue<bool>(JalderiaStorageProperty.MaxSessionCountRetention, value);
                }
                this.NotifyPropertyChanged("MaxSessionCountRetention");
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of concurrent operations (read-write).
        /// </summary>
        [RaisedProperty()]
        public int MaxStreamCount
        {
            get
            {
                lock (this)
                {
                    // An unset entry reads as 0.
                    return this.GetStoragePropertyValue<int>(JalderiaStorageProperty.MaxStreamCount);
                }
            }
            set
            {
                lock (this)
                {
                    this.SetStoragePropertyValue<int>(JalderiaStorageProperty.MaxStreamCount, value);
                }
                this.NotifyPropertyChanged("MaxStreamCount");
            }
        }
        /// <summary>
        /// Gets or sets the maximum number of active licenses (i.e. tickets) shared by Backup Servers (read-write).
        /// </summary>
    
        [RaisedProperty()]
        public int MaxTicketCount
        {
            get
            {
                lock (this)
                {
                    // An unset entry reads as 0.
                    return this.GetStoragePropertyValue<int>(JalderiaStorageProperty.MaxTicketCount);
                }
            }
            set
            {
                lock (this)
                {
                    this.SetStoragePropertyValue<int>(JalderiaStorageProperty.MaxTicketCount, value);
                }
                this.NotifyPropertyChanged("MaxTicketCount");
            }
        }

        /// <summary>
        /// Gets or sets the storage name (read-write).
        /// </summary>
        [RaisedProperty()]
        public string Name
        {
            get
            {
                lock (this)
                {
                    return this.storageInfo.name;
                }
            }
            set
            {
                lock (this)
                {
                    // Name is a field of the record, not a hashtable entry, so this setter has to
                    // mark the object dirty itself.
                    this.storageInfo.name = value;

                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Gets the status whether the underlying storage medium is accessible in read-only mode.
        /// </summary>
        [RaisedProperty()]
        public bool ReadOnly
        {
            get
            {
                lock (this)
                {
                    // An unset entry reads as false. InitializeTemporaryStorage sets it to true
                    // before opening a temporary storage.
                    return this.GetStoragePropertyValue<bool>(JalderiaStorageProperty.ReadOnly);
                }
            }
            set
            {
                lock (this)
                {
                    this.SetStoragePropertyValue<bool>(JalderiaStorageProperty.ReadOnly, value);
                }
                this.NotifyPropertyChanged("ReadOnly");
            }
        }

        /// <summary>
        /// status of attached storage
        /// </summary>
        [RaisedProperty]
        public StorageState State
        {
            get
            {
                lock (this)
                {
                    // The state is refreshed only when a new record arrives through StorageInfo.
                    return this.storageInfo.state;
                }
            }
        }
        
        /// <summary>
        /// Gets the results of the checks  for the latest success operating of the storage.
        /// </summary>
        public CheckCode CheckResult
        {
            get
            {
                lock (this)
                {
                    return this.StorageInfo.checkResult;
                }
            }
        }

        /// <summary>
        /// Object ID for the temporary storage
        /// </summary>
        [RaisedProperty]
        public Guid TempStorageId
        {
            get
            {
                // A temporary storage is opened first, using double-checked locking.
                // GetTemporaryStorage receives storageInfo by reference, so the record can be
                // filled in before the property is read. For a registered storage the stored value
                // is returned, or Guid.Empty if there is none.
                if (IsTemporary && jalderiaStorage == null)
                {
                    lock (this)
                    {
                        if (IsTemporary && jalderiaStorage == null)
                        {
                            jalderiaStorage = InitializeJalderiaStorage();
                        }
                    }
                }
                return GetStoragePropertyValue<Guid>(JalderiaStorageProperty.TemporaryStorageId);
            }
        }

        internal IJalderiaStorage JalderiaStorage
        {
            get
            {
                // Lazy initialization with double-checked locking. If InitializeJalderiaStorage
                // throws, the field stays null and the next access tries again.
                if (this.jalderiaStorage == null)
                {
                    lock (this)
                    {
                        if (this.jalderiaStorage == null)
                        {
                            this.jalderiaStorage = InitializeJalderiaStorage();
                        }
                    }
                }

                return this.jalderiaStorage;
            }
        }

        internal JalderiaStorageInfo StorageInfo
        {
            get
            {
                lock (this)
                {
                    return this.storageInfo;
                }
            }
            set
            {
                lock (this)
                {
                    // Replacing the record discards any unsaved edits along with the cached
                    // catalogs and backup server. It then raises change notifications and clears
                    // the dirty flag. Refresh, Update, Add and RefreshInternal all commit records
                    // this way.
                    this.storageInfo = value;

                    this.catalogs = null;
                    this.backupServer = null;

                    this.NotifyChangedProperties();
                    this.IsDirty = false;
                }
            }
        }

        public void Dispose()
        {
            // Releases the temporary storage now. SuppressFinalize stops the finalizer from
            // repeating the release.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public IJalderiaStorageAddon GetStorageAddon(JalderiaStorageAddonType addonType)
        {
            // Opens the storage handle on first use, then asks it for the requested add-on.
            return JalderiaStorage.GetStorageAddon(addonType);
        }
        
        /// <summary>
        /// Starts asynchronous database rebuilding operation
        /// </summary>
        /// <param name="integrityCheckMode"></param>
        /// <returns>Task object which represents this operation</returns>
        public Task RebuildDatabases(IntegrityCheckMode integrityCheckMode)
        {
            // Builds a rebuild policy that targets this storage on its own backup server.
            // Task.Create turns the policy into the returned task.
            var policy = new StorageRebuildPolicy(this.Infrastructure)
            {
                Storage = this,
                CheckMode = integrityCheckMode
            };

            policy.Computers.Add(this.BackupServer);

            return Task.Create(policy);
        }

        /// <summary>
        /// Starts asynchronous remounting operation
        /// </summary>        
        /// <returns>Task object which represents this operation</returns>        
        public Task Remount()
        {
            try
            {
                // An unregistered storage has no id the attendant could remount, so it is rejected
                // before any server call.
                if (this.Id == Guid.Empty)//object was disconnected
                {
                    throw new InvalidOperationException(string.Format(
                        "Cannot mount storage, object is disconnected, storage address:{0}",                            
                        this.Address));
                }

                // The remount request goes to the storage attendant component on the owning backup
                // server. The object-model task it returns is wrapped for SDK callers.
                var serverComponent = this.BackupServer.ComponentManager.GetComponent(JalderiaComponentFlag.StorageAttendant);
                var storageAttendant = ((IStorageAttendant)serverComponent);
                
                ObjectModel.Task taskObject = storageAttendant.RemountStorage(this.Id);

                return new Task(this.Infrastructure, taskObject);
            }
            catch (Exception e)
            {
                // Every failure, including the disconnected check above, is traced with the
                // storage name and id. A bare throw then rethrows it with its original stack
                // trace.
                TraceSource.TraceException(System.Diagnostics.TraceEventType.Error, e, "Cannot mount storage, storage name:{0}, id:{1}", this.Name, this.Id);
                throw;
            }
        }

        public override void Refresh()
        {
            try
            {
                lock (this)
                {
                    if (this.Id == Guid.Empty)//object was disconnected
                    {
                        throw new InvalidOperationException(string.Format(
                            "Cannot read storage data from the directory, object is disconnected, storage name:{0}", 
                            this.Name));
                    }

                    // A new record carrying only the id is passed by reference and filled in by
                    // GetStorage. A false result means the directory has no storage with that id.
                    JalderiaStorageInfo storageInfo = new JalderiaStorageInfo { id = this.Id };
                    bool isRead = this.Infrastructure.StorageManager.GetStorage(ref storageInfo);
                    if (!isRead)
                    {
                        throw new InvalidOperationException(string.Format(
                            "Cannot read storage data from the directory, object is not found, storage name:{0}, id:{1}",
                            this.Name,
                            this.Id));
                    }

                    // The freshly read record replaces the local one through the setter, which
                    // drops cached data and unsaved edits.
                    this.StorageInfo = storageInfo;
                    if (this.IsDirty)
                    {
                        TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                            "computer data has been read from the directory, all changes are discarded, storage name:{0}, id:{1}",
                            this.Name,
                            this.Id);

                        this.IsDirty = false;
                    }
                }
            }
            catch (Exception e)
            {
                TraceSource.TraceException(System.Diagnostics.TraceEventType.Error,
                    e,
                    "cannot refresh storage data, storage name:{0}, id:{1}",
                    this.Name,
                    this.Id);
                throw;
            }
        }

        public override bool Update()
        {
            bool isUpdated = false;
            try
            {
                lock (this)
                {
                    // A clean object is not sent. The method then logs and returns false.
                    if (this.IsDirty)
                    {
                        JalderiaStorageInfo storageInfo = this.StorageInfo;
                        if (this.Id == Guid.Empty)//object was disconnected
                        {
                            throw new InvalidOperationException(string.Format(
                                "Cannot write storage data to the directory, object is disconnected, storage address:{0}",
                                this.Address));
                        }

                        TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                            "try to update storage data to the directory, storage name:{0}, id:{1}",
                            this.Name,
                            this.Id);

                        //update in the tasks object on the server side
                        isUpdated = this.Infrastructure.StorageManager.UpdateStorage(ref storageInfo);
                        // On success the record returned by the server replaces the local one. On
                        // a conflict the local edits stay and IsDirty remains true, so a later
                        // Refresh discards them or a later Update retries them.
                        if (isUpdated)
                        {
                            TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                                "storage data has been written to the directory, all changes are saved, storage name:{0}, id:{1}",
                                this.Name,
                                this.Id);

                            this.StorageInfo = storageInfo;
                            this.IsDirty = false;
                        }
                        else
                        {
                            TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Warning,
                                "storage data has not been written because of update conflict on the server side, storage name:{0}, id:{1}",
                                this.Name,
                                this.Id);
                        }
                    }
                    else
                    {
                        TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                            "computer data has not been written because the object is not changed, computer name:{0}, id:{1}",
                            this.Name,
                            this.Id);
                    }
                }
            }
            catch (Exception e)
            {
                TraceSource.TraceException(System.Diagnostics.TraceEventType.Error,
                    e,
                    "cannot write storage data to the directory, storage name:{0}, id:{1}",
                    this.Name,
                    this.Id);
                throw;
            }

            // False when nothing was dirty or when the server reported a conflict. Exceptions are
            // traced and rethrown instead.
            return isUpdated;
        }

        internal void RefreshInternal(JalderiaStorageInfo info)
        {
            try
            {
                lock (this)
                {
                    // Takes a record supplied by the caller, such as a collection that already
                    // holds fresh data, without reading the directory.
                    this.StorageInfo = info;
                }
                TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                    "storage has been refreshed at the local collection, storage name:{0}, id:{1}",
                    this.StorageInfo.name,
                    this.StorageInfo.id);
            }
            catch (Exception e)
            {
                TraceSource.TraceException(System.Diagnostics.TraceEventType.Error,
                    e,
                    "cannot refresh storage, storage name:{0}, id:{1}",
                    this.Name,
                    this.Id);
                throw;
            }
        }

        internal virtual Task Attach(IntegrityCheckMode checkMode)
        {
            // Same pattern as RebuildDatabases but with an attach policy. Subclasses may override
            // it.
            var policy = new StorageAttachPolicy(this.Infrastructure)
            {
                Storage = this,
                CheckMode = checkMode
            };

            policy.Computers.Add(this.BackupServer);

            return Task.Create(policy);
        }

        internal override void Add()
        {
            lock (this)
            {
                try
                {
                    JalderiaStorageInfo storageInfo = this.StorageInfo;
                    // The address is required, and a blank share address fails here.
                    if (string.IsNullOrWhiteSpace(this.Address))
                    {
                        throw new InvalidOperationException("storage address is not specified");
                    }
                    // An unnamed storage gets a numbered default name from the count of existing
                    // storages of the same medium type. With one Disk storage already present, a
                    // new one is named "Disk storage 2". The default branch counts only storages
                    // whose medium type matches none of the four named types.
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        switch (storageInfo.mediumType)
                        {
                            case JalderiaStorageMediumType.Disk:
                                { storageInfo.name = string.Format("Disk storage {0}", this.Infrastructure.Storages.Count(s => s.MediumType == StorageMediumType.Disk) + 1); }
                                break;

                            case JalderiaStorageMediumType.NetworkFileShare:
                                { storageInfo.name = string.Format("Network storage {0}", this.Infrastructure.Storages.Count(s => s.MediumType == StorageMediumType.NetworkFileShare) + 1); }
                                break;
                            case JalderiaStorageMediumType.Generic:
                                { storageInfo.name = string.Format("Generic storage {0}", this.Infrastructure.Storages.Count(s => s.MediumType == StorageMediumType.Generic) + 1); }
                                break;
                            case JalderiaStorageMediumType.Esx:
                                { storageInfo.name = string.Format("Esx storage {0}", this.Infrastructure.Storages.Count(s => s.MediumType == StorageMediumType.Esx) + 1); }
                                break;
                            default:
                                { storageInfo.name = string.Format("Storage {0}", this.Infrastructure.Storages.Count(s => s.MediumType != StorageMediumType.Disk && s.MediumType != StorageMediumType.NetworkFileShare && s.MediumType != StorageMediumType.Generic && s.MediumType != StorageMediumType.Esx) + 1); }
                                break;
                        }
                    }

                    // A registered, non-temporary storage cannot be added a second time. A
                    // temporary storage may already carry an id.
                    if (storageInfo.id != Guid.Empty && !IsTemporary)
                    {
                        throw new InvalidOperationException(string.Format(
                        "storage object has been already registered in the directory, id:{0}",
                        storageInfo.id));
                    }

                    if (IsTemporary)
                    {
                        // The temporary handle is released before registration, which also clears
                        // the cached handle.
                        DeleteTemporaryStorage();
                    }

                    TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                            "try to add storage data to the directory, storage address:{0} server: {1}",
                            this.Address,
                            this.BackupServer.Address);

                    //insert into the tasks object on the server side
                    this.Infrastructure.StorageManager.AddStorage(ref storageInfo);
                    // The record returned by AddStorage, including its new id, replaces the local
                    // one. Clearing IsTemporary makes later handle access use the registered path,
                    // GetStorage(Id).
                    this.StorageInfo = storageInfo;
                    IsTemporary = false;

                    TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                        "new storage data has been written to the directory, all changes are saved, storage address:{0}, id:{1}",
                        this.Address,
                        this.Id);
                }
                catch (Exception e)
                {
                    TraceSource.TraceException(System.Diagnostics.TraceEventType.Error,
                        e,
                        "cannot add new storage to the directory, storage address:{0}",
                        this.Address);
                    throw;
                }
            }
        }

        protected static string[] ParseNetworkPath(string networkPath)
        {
            // Leading backslashes are dropped, and the first two segments form the server part.
            // For example, @"\\srv\share\a\b" splits into srv, share, a, b; serverPath becomes
            // "srv\share" (9 characters), and Substring(10) gives "a\b". "srv" alone gives {"srv",
            // ""}. The result always has two elements, so callers use FirstOrDefault for the
            // server and Last for the path. A null argument throws at TrimStart.
            var trimmedPath = networkPath.TrimStart('\\');
            var locationParams = trimmedPath.Split('\\');

            var serverPath = locationParams[0];
            var storagePath = String.Empty;
            if (locationParams.Length > 1)
            {
                serverPath += @"\" + locationParams[1];
                if (locationParams.Length > 2)
                {
                    // The path part is taken from the trimmed string rather than rejoined from the
                    // segments, so the original separators after the share are kept.
                    storagePath = trimmedPath.Substring(serverPath.Length + 1);
                }
            }

            return new[] { serverPath, storagePath };
        }

        protected static IEnumerable<JalderiaStorageInfo> LocateStorage(Computer backupServer, string path, bool recursive, JalderiaStorageMediumType mediumType, Hashtable properties = null)
        {
            // The backup server and a non-blank search path are checked before the attendant is
            // contacted.
            if (null == backupServer)
            {
                throw new ArgumentNullException("backupServer");
            }

            if (!backupServer.Roles.ContainsById(ComputerRoleId.BackupServer))
            {
                throw new ArgumentException("Specified computer is not backup server", "backupServer");
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("Path can not be empty", "path");
            }

            var serverComponent = backupServer.ComponentManager.GetComponent(JalderiaComponentFlag.StorageAttendant);
            IStorageAttendant storageAttendant = ((IStorageAttendant)serverComponent);

            // ToList enumerates the attendant results once, so the loop below and the returned
            // projection work over the same items.
            var locations = storageAttendant.LocateStorage(mediumType, path, recursive, properties).ToList();
            foreach (var location in locations)
            {
                switch (mediumType)
                {
                    // Share results are split the same way the constructor splits them: the
                    // connection parameter holds @"\\" plus the server part, and the address holds
                    // the remaining path. A blank location removes the parameter and empties the
                    // address.
                    case JalderiaStorageMediumType.NetworkFileShare:
                        {
                            if (string.IsNullOrWhiteSpace(location.Location))
                            {
                                if (location.StorageInfo.properties != null && location.StorageInfo.properties.ContainsKey(JalderiaStorageProperty.JalderiaNetworkConnectionParam.ToString()))
                                {
                                    location.StorageInfo.properties.Remove(JalderiaStorageProperty.JalderiaNetworkConnectionParam.ToString());
                                }
                                location.StorageInfo.address = string.Empty;
                            }
                            else
                            {
                                var paths = ParseNetworkPath(location.Location);

                                if (location.StorageInfo.properties == null)
                                {
                                    location.StorageInfo.properties = new Hashtable();
                                }

                                location.StorageInfo.properties[JalderiaStorageProperty.JalderiaNetworkConnectionParam.ToString()] = new JalderiaNetworkConnectionParam
                                {
                                    server = @"\\" + paths.FirstOrDefault()
                                };

                                location.StorageInfo.address = paths.Last();
                            }
                        }
                        break;
                    // For Disk, Generic and any unlisted medium type, the located path becomes the
                    // address unchanged.
                    case JalderiaStorageMediumType.Generic:
                    case JalderiaStorageMediumType.Disk:
                        {
                            location.StorageInfo.address = location.Location;
                        }
                        break;
                    // Esx results keep whatever address the attendant returned.
                    case JalderiaStorageMediumType.Esx:
                        break;
                    default:
                        {
                            location.StorageInfo.address = location.Location;
                        }
                        break;
                }
                    
            }

            // Select is deferred, so the records are projected each time the result is enumerated.
            return locations.Select(loc => loc.StorageInfo);
        }

        protected void ClearStoragePropertyValue(JalderiaStorageProperty property)
        {
            // Keys are the enum member names from ToString, matching the getter and setter.
            // Removing a missing key does nothing.
            if (storageInfo.properties != null && storageInfo.properties.ContainsKey(property.ToString()))
            {
                storageInfo.properties.Remove(property.ToString());
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Both the finalizer path and the explicit path only release the temporary storage.
            DeleteTemporaryStorage();
        }

        protected TValue GetStoragePropertyValue<TValue>(JalderiaStorageProperty property)
        {
            if (storageInfo.properties != null && storageInfo.properties.ContainsKey(property.ToString()))
            {
                // The stored object is cast to the requested type, so a value stored under another
                // type throws InvalidCastException. A missing entry or a null hashtable yields
                // default(TValue).
                return (TValue)storageInfo.properties[property.ToString()];
            }

            return default(TValue);
        }

        protected void SetStoragePropertyValue<TValue>(JalderiaStorageProperty property, TValue propertyValue)
        {
            // The hashtable is created on the first write. Every write marks the object dirty so
            // that Update will send it.
            if (storageInfo.properties == null)
            {
                storageInfo.properties = new Hashtable();
            }

            storageInfo.properties[property.ToString()] = propertyValue;
            IsDirty = true;
        }

        void DeleteTemporaryStorage()
        {
            // Safe to call repeatedly, because the handler is nulled after the first release.
            // Dropping jalderiaStorage forces a new open on the next access.
            if (temporaryStorageHandler != null)
            {
                temporaryStorageHandler.Dispose();
                temporaryStorageHandler = null;
                jalderiaStorage = null;
            }
        }

        IJalderiaStorage GetStorageImmediately(out Task mountingTask)
        {
            mountingTask = null;

            // The attendant is fetched even for a temporary storage, so a missing backup server
            // throws here in both cases.
            var serverComponent = BackupServer.ComponentManager.GetComponent(JalderiaComponentFlag.StorageAttendant);
            IStorageAttendant storageAttendant = ((IStorageAttendant)serverComponent);
            if (IsTemporary)
            {
                // A temporary storage uses the cached handle, opening it if needed, and never
                // reports a mounting task.
                return JalderiaStorage;
            }
            else
            {
                ObjectModel.Task rt;
                // This overload reports a mounting task when one has started. The handle it
                // returns is not stored in jalderiaStorage.
                IJalderiaStorage storage = storageAttendant.GetStorage(Id, out rt);
                if (rt != null)
                {
                    mountingTask = new Task(Infrastructure, rt);
                }

                return storage;
            }
        }

        IJalderiaStorage InitializeJalderiaStorage()
        {
            // The attendant lookup goes through BackupServer, which can resolve the computer again
            // from computerId after a record swap.
            var serverComponent = BackupServer.ComponentManager.GetComponent(JalderiaComponentFlag.StorageAttendant);
            IStorageAttendant storageAttendant = ((IStorageAttendant)serverComponent);

            if (IsTemporary)
            {
                return InitializeTemporaryStorage(storageAttendant);
            }
            else
            {
                // A registered storage is opened by its directory id. With Guid.Empty the
                // attendant receives an empty id.
                return storageAttendant.GetStorage(Id);
            }
        }

        IJalderiaStorage InitializeTemporaryStorage(IStorageAttendant storageAttendant)
        {
            // Only Disk, NetworkFileShare and Generic storages can be opened temporarily. Any
            // other medium type throws.
            if (StorageInfo.mediumType == JalderiaStorageMediumType.Disk ||
                StorageInfo.mediumType == JalderiaStorageMediumType.NetworkFileShare ||
                StorageInfo.mediumType == JalderiaStorageMediumType.Generic)
            {
                // The record is marked read-only before it is handed to the attendant. This also
                // sets IsDirty.
                SetStoragePropertyValue<bool>(JalderiaStorageProperty.ReadOnly, true);
                ObjectModel.Task mountingTask;
                // The attendant must also implement ITemporaryStorageAttendant, or the cast
                // throws. The record is passed by reference so the callee can update it. The
                // handler is kept for DeleteTemporaryStorage, and the mounting task is discarded.
                return ((ITemporaryStorageAttendant)storageAttendant).GetTemporaryStorage(ref storageInfo, out temporaryStorageHandler, out mountingTask);
            }
            else
            {
                throw new InvalidOperationException(string.Format(
                    "Temporary storage doesn't support for '{0}' medium type",
                    StorageInfo.mediumType));
            }
        }
    }
}
