using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Base.Vss;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.FileSystem;
using Jalderia.Sdk.Tasks;
using Task = Jalderia.Sdk.Tasks.Task;
using StorageMediumType = Jalderia.Common.JalderiaStorageMediumType;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Wraps one backup session of a catalog. Every property reads from the cached SessionInfo
    /// under Latch, so values stay as last loaded until Refresh or the SessionInfo setter replaces
    /// them.
    /// </summary>
    public sealed class Session : CatalogObject
    {
        private IntegrityCheck _integrityCheck;
        private ItemCollection _items;
        private Session _master;

        private JalderiaDataSessionInfo _sessionInfo;
        private IFileTransfer _fileTransfer;
        private ClientSponsor _mySponsor;

        internal Session(Catalog catalog) : base(catalog)
        {
        }

        #region Properties
        
        /// <summary>
        /// Session completion time
        /// </summary>
        public override DateTime? CompletionTime
        {
            get
            {
                lock (Latch)
                {
                    // Incomplete sessions report null even if SessionInfo carries a completion
                    // time.
                    return IsCompleted ? (DateTime?)SessionInfo.completionTime : null;
                }
            }
        }
        
        /// <summary>
        /// Session creation time
        /// </summary>
        public override DateTime CreationTime
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.creationTime;
                }
            }
        }
        
        /// <summary>
        /// Session identifier
        /// </summary>
        public override Guid Id
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.id;
                }
            }
        }
        
        /// <summary>
        /// Session integrity check
        /// </summary>
        public IntegrityCheck IntegrityCheck
        {
            get
            {
                // Double-checked creation: the outer check skips the lock once built, and the
                // inner check stops two threads that both saw null from creating two instances.
                if (_integrityCheck == null)
                {
                    lock (Latch)
                    {
                        if (_integrityCheck == null)
                        {
                            _integrityCheck = new IntegrityCheck(SessionInfo.checkIntegrityTime, SessionInfo.checkIntegrityMode, SessionInfo.checkIntegrityState);
                        }
                    }
                }
                
                return _integrityCheck;
            }
        }
        
        /// <summary>
        /// If a session on the archive level, then returns true, else - false
        /// </summary>
        public override bool IsArchived
        {
            get
            {
                lock (Latch)
                {
                    // A null and an empty archive catalog list both count as not archived.
                    return SessionInfo.archiveCatalogList != null && SessionInfo.archiveCatalogList.Any();
                }
            }
        }
        
        /// <summary>
        /// Returns true if the session is completed, else false
        /// </summary>
        public override bool IsCompleted
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.completed;
                }
            }
        }

        /// <summary>
        /// True if session was deleted
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.deleted;
                }
            }
        }

        /// <summary>
        /// Session items
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                lock (Latch)
                {
                    return _items ?? (_items = new ItemCollection(this));
                }
            }
        }
        
        /// <summary>
        /// Returns a master session, or null if there is no master session
        /// </summary>
        public Session Master
        {
            get
            {
                lock (Latch)
                {
                    // A masterId of Guid.Empty means no master, so null is returned. Otherwise
                    // First throws InvalidOperationException if the catalog's session list holds
                    // no session with that id.
                    if (_master == null && SessionInfo.masterId != Guid.Empty)
                    {
                        _master = Catalog.Sessions.First(ses => ses.Id == SessionInfo.masterId);
                    }

                    return _master;
                }
            }
        }
        
        /// <summary>
        /// Returns a metadata file full pathname
        /// </summary>
        public String MetadataPathname
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.MetadataPathname;
                }
            }
        }
        
        /// <summary>
        /// Returns policy ID. Policy that was used for backup session creation
        /// </summary>
        public Guid PolicyId
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.policyId;
                }
            }
        }
        
        /// <summary>
        /// Returns policy name. Policy that was used for backup session creation
        /// </summary>
        public String PolicyName
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.policyName;
                }
            }
        }
        
        /// <summary>
        /// Session size in bytes
        /// </summary>
        public override Int64 Size
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.Size;
                }
            }
        }
        
        /// <summary>
        /// Check result
        /// </summary>
        public CheckCode CheckResult
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.checkResult;
                }
            }
        }

        /// <summary>
        /// Task timing (UTC)
        /// </summary>
        public DateTime TaskTiming
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.taskTiming;
                }
            }
        }

        /// <summary>
        /// Virtualization settings
        /// </summary>
        public SessionVirtualization Virtualization
        {
            get
            {
                lock (Latch)
                {
                    return SessionInfo.virtualization;
                }
            }
        }

        /// <summary>
        /// Gets a list of VSS writer meta information associated with this session
        /// </summary>
        public IEnumerable<VssWriterInfo> VssMetaInfo
        {
            get
            {
                lock (Latch)
                {
                    // Queries the storage on every read rather than using the cached SessionInfo,
                    // so each access is a call to the server.
                    return Catalog.Storage.JalderiaStorage.GetVssMetaInfo(Catalog.Id, Id);
                }
            }
        }
        
        /// <summary>
        /// In-memory copy of session info structure
        /// </summary>
        internal JalderiaDataSessionInfo SessionInfo
        {
            get
            {
                lock (Latch)
                {
                    return _sessionInfo;
                }
            }
            set
            {
                lock (Latch)
                {
                    _sessionInfo = value;

                    // These caches were built from the previous SessionInfo; clearing them makes
                    // the next read rebuild them from the new data instead of returning stale
                    // items, integrity state or master.
                    _items         = null;
                    _integrityCheck = null;
                    _master     = null;
                }
            }
        }

        #endregion

        public Task Export(StorageParameters storageParameters)
        {
            var policy = new ExportSessionPolicy(Infrastructure) { Session = this, StorageParameters = storageParameters };
            policy.Computers.Add(Catalog.Storage.BackupServer);

            return Task.Create(policy);
        }
        
        public Task ExportDisks(String destination, Jalderia.Base.VirtualDisk.VirtualDiskParams diskParams)
        {
            var policy = new ExportSessionDisksPolicy(Infrastructure) { Session = this, Destination = destination, DiskParams = diskParams };
            policy.Computers.Add(Catalog.Storage.BackupServer);

            return Task.Create(policy);
        }

        public Task ExportVirtualMachine(String destination, HypervisorType hypervisorType)
        {
            var policy = new ExportSessionVirtualMachinePolicy(Infrastructure) { Session = this, Destination = destination, HypervisorType = hypervisorType };
            policy.Computers.Add(Catalog.Storage.BackupServer);
            
            return Task.Create(policy);
        }

        public Task StartEsxMachine(Boolean disableNetwork, String machineName, String machineSuffix)
        {
            // This overload runs a test failover on an Esx storage. The overload taking a location
            // is for disk, network and generic storages.
            if (Catalog.Storage.MediumType != StorageMediumType.Esx)
            {
                throw new InvalidOperationException("Only Esx storage's medium type is supported. For other types location need.");
            }

            var policy = new EsxTestFailoverPolicy(Infrastructure) { Session = this, DisableNetwork = disableNetwork, VirtualMachineName = machineName, VirtualMachineNameSuffix = machineSuffix };
            policy.Computers.Add(Catalog.Storage.BackupServer);
            
            return Task.Create(policy);
        }

        public Task StartEsxMachine(Boolean disableNetwork, String machineName, String machineSuffix, EsxVmLocation location)
        {
            // Non-Esx storages launch the machine through NfsLaunchBackupPolicy, which needs an
            // explicit Esx location.
            if (Catalog.Storage.MediumType != StorageMediumType.Disk && Catalog.Storage.MediumType != StorageMediumType.Network && Catalog.Storage.MediumType != StorageMediumType.Generic)
            {
                throw new InvalidOperationException("Only disk, network and generic medium types are supported.");
            }

            var policy = new NfsLaunchBackupPolicy(Infrastructure) { Session = this, DisableNetwork = disableNetwork, VirtualMachineName = machineName, VirtualMachineNameSuffix = machineSuffix, EsxVmLocation = location };
            policy.Computers.Add(Catalog.Storage.BackupServer);
            
            return Task.Create(policy);
        }
        
        public Task StopMachine()
        {
            VirtualizationPolicy policy;

            // The stop policy must match the start policy: Esx storages stop the test failover,
            // all other medium types stop the NFS launch.
            if (Catalog.Storage.MediumType == StorageMediumType.Esx)
            {
                policy = new EsxStopTestFailoverPolicy(Infrastructure) { Session = this };
            }
            else
            {
                policy = new NfsStopLaunchBackupPolicy(Infrastructure) { Session = this };
            }
            policy.Computers.Add(Catalog.Storage.BackupServer);
            
            return Task.Create(policy);
        }

        /// <summary>
        /// Detaches machine from storage
        /// </summary>
        /// <param name="disableNetwork"> True to disable network, else false </param>
        ///<returns>Policy of DetachSession type</returns>
        public Task DetachMachine(Boolean disableNetwork)
        {
            return DetachMachineInternal(disableNetwork);
        }

        /// <summary>
        /// Detaches machine from storage
        /// </summary>
        /// <param name="disableNetwork"> True to disable network, else false </param>
        /// <param name="virtualMachineName">Esx virtual network</param>
        ///<returns>Policy of DetachSession type</returns>
        public Task DetachMachine(Boolean disableNetwork, String virtualMachineName)
        {
            // Null is passed for the networks so that the policy keeps its default.
            String str = virtualMachineName;
            return DetachMachineInternal(disableNetwork, null, str);
        }

        /// <summary>
        /// Detaches machine from storage
        /// </summary>
        /// <param name="disableNetwork"> True to disable network, else false </param>
        /// <param name="esxVirtualNetworks">Esx virtual networks</param>
        ///<returns>Policy of DetachSession type</returns>
        public Task DetachMachine(Boolean disableNetwork, IEnumerable<String> esxVirtualNetworks)
        {
            return DetachMachineInternal(disableNetwork, esxVirtualNetworks);
        }

        /// <summary>
        /// Detaches machine from storage
        /// </summary>
        /// <param name="disableNetwork"> True to disable network, else false </param>
        /// <param name="esxVirtualNetworks">Esx virtual networks</param>
        /// <param name="virtualMachineName">Esx virtual machine name</param>
        ///<returns>Policy of DetachSession type</returns>
        public Task DetachMachine(Boolean disableNetwork, IEnumerable<String> esxVirtualNetworks, String virtualMachineName)
        {
            return DetachMachineInternal(disableNetwork, esxVirtualNetworks, virtualMachineName);
        }

        /// <summary>
        /// Detaches machine from storage
        /// </summary>
        /// <param name="virtualMachineName">Esx virtual machine name</param>
        ///<returns>Policy of DetachSession type</returns>
        public Task DetachMachine(String virtualMachineName)
        {
            String str = virtualMachineName;
            return DetachMachineInternal(machineName: str);
        }

        /// <summary>
        /// Detaches machine from storage
        /// </summary>
        ///<returns>Policy of DetachSession type</returns>
        public Task DetachMachine()
        {
            return DetachMachineInternal();
        }

        public IEnumerable<IDriveInfo> GetDrivesViaAddon()
        {
            var fileTransferAddon = Catalog.Storage.GetStorageAddon(JalderiaStorageAddonType.FileTransfer) as IFileTransferAddon;
            if (fileTransferAddon == null)
            {
                // With no file transfer addon an empty array is returned, and neither field is
                // set, so DisposeAddon then has nothing to release.
                return new SessionDriveInfo[0];
            }

            // The sponsor renews the remoting lease of the file transfer object every three
            // minutes so it is not collected on the server while drives are browsed. Each call
            // replaces the previous sponsor and transfer without closing them.
            _mySponsor = new ClientSponsor(TimeSpan.FromMinutes(3));
            _fileTransfer = fileTransferAddon.CreateFileTransfer(Catalog.Id, Id);
            _mySponsor.Register((MarshalByRefObject)_fileTransfer);
            // Select is lazy: EnumVolumeItems runs here, but each SessionDriveInfo is made only
            // when the result is enumerated, and all of them share _fileTransfer, which must not
            // be disposed before then.
            return _fileTransfer.EnumVolumeItems().Select(vi => new SessionDriveInfo(vi, _fileTransfer));
        }

        /// <summary>
        /// Does nothing for fields GetDrivesViaAddon has not set. The finally clause closes and
        /// disconnects the sponsor even if Dispose throws.
        /// </summary>
        public void DisposeAddon()
        {
            try
            {
                if (_fileTransfer != null)
                {
                    ((IDisposable)_fileTransfer).Dispose();
                }
            }
            finally
            {
                if (_mySponsor != null)
                {
                    _mySponsor.Close();
                    RemotingServices.Disconnect(_mySponsor);
                }
            }
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // Only the id is filled in. GetSession fills the rest through the ref argument and
                // returns false when the session no longer exists.
                var session = new JalderiaDataSessionInfo { id = Id };
                if (!Catalog.Storage.JalderiaStorage.GetSession(Catalog.Id, ref session))
                {
                    throw new InvalidOperationException(String.Format("Cannot read session data, object is not found, catalog name:{0}, session id:{1}", Catalog.Name, Id));
                }

                // Assigning through the setter, not the field, also clears the cached items,
                // integrity check and master.
                SessionInfo = session;
            }
        }

        /// <summary>
        /// Only arguments actually given are copied onto the policy, so the policy keeps its own
        /// defaults for the rest. An empty machine name counts as not given.
        /// </summary>
        private Task DetachMachineInternal(Boolean? disableNetwork = null, IEnumerable<String> esxVirtualNetworks = null, String machineName = null)
        {
            if (Catalog.Storage.MediumType != StorageMediumType.Esx)
            {
                throw new InvalidOperationException("Only Esx storage's medium type is supported.");
            }

            var policy = new EsxDetachSessionPolicy(Infrastructure) { Session = this };
            if (disableNetwork.HasValue)
            {
                policy.DisableNetwork = disableNetwork.Value;
            }
            if (esxVirtualNetworks != null)
            {
                policy.EsxVirtualNetworks = esxVirtualNetworks;
            }
            if (!String.IsNullOrEmpty(machineName))
            {
                policy.VirtalMachineName = machineName;
            }
            policy.Computers.Add(Catalog.Storage.BackupServer);

            return Task.Create(policy);
        }
    }
}
