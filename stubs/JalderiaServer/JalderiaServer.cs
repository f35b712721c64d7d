// Stand-in for the JALDERIA remote management server (its component manager and the directory,
// storage manager, storage attendant and storage components), which is not part of this project.
// It serves, over .NET Remoting (TcpChannel, binary formatter, no security), the members that the
// SDK (Jalderia.Sdk.Infrastructure) calls to walk computers, storages, catalogs, sessions, items
// and streams, from data kept in memory (JalderiaServerData). Every other member of the contracts
// throws NotSupportedException: the language needs them, nothing here calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.ServerStandIn
{
    /// <summary>
    /// What the server holds. Sessions are kept per catalog and catalogs per storage, as the
    /// session and catalog records do not name their parent.
    /// </summary>
    public class JalderiaServerData
    {
        public JalderiaServerData()
        {
            Computers = new List<JalderiaComputerInfo>();
            Storages = new List<JalderiaStorageInfo>();
            Catalogs = new Dictionary<Guid, List<JalderiaDataCatalogInfo>>();
            Sessions = new Dictionary<Guid, List<JalderiaDataSessionInfo>>();
            Items = new List<JalderiaDataItemInfo>();
            Streams = new List<JalderiaDataStreamInfo>();
        }

        public List<JalderiaComputerInfo> Computers { get; private set; }
        public List<JalderiaStorageInfo> Storages { get; private set; }
        public Dictionary<Guid, List<JalderiaDataCatalogInfo>> Catalogs { get; private set; }
        public Dictionary<Guid, List<JalderiaDataSessionInfo>> Sessions { get; private set; }
        public List<JalderiaDataItemInfo> Items { get; private set; }
        public List<JalderiaDataStreamInfo> Streams { get; private set; }
    }

    /// <summary>
    /// The server: a TCP channel on the given address and port, and the component manager
    /// published as "componentManager".
    /// </summary>
    public sealed class JalderiaServer : IDisposable
    {
        public const string ComponentManagerUri = "componentManager";

        private readonly TcpChannel channel;
        private readonly ComponentManager manager;

        public JalderiaServer(string host, int port, JalderiaServerData data)
        {
            var properties = new Hashtable();
            properties["name"] = "JalderiaServerStandIn" + port;
            properties["port"] = port;
            properties["bindTo"] = host;
            properties["machineName"] = host;
            var formatter = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), formatter);
            ChannelServices.RegisterChannel(channel, false);
            manager = new ComponentManager(data);
            RemotingServices.Marshal(manager, ComponentManagerUri, typeof(IJalderiaComponentManager));
        }

        public void Dispose()
        {
            RemotingServices.Disconnect(manager);
            ChannelServices.UnregisterChannel(channel);
        }
    }

    /// <summary>
    /// Base of the served objects: they live as long as the server.
    /// </summary>
    public abstract class ServedObject : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public sealed class ComponentManager : ServedObject, IJalderiaComponentManager
    {
        internal const string ProductInfo = "JALDERIA server stand-in";

        private readonly JalderiaServerData data;
        private readonly DirectoryComponent directory;
        private readonly StorageAttendantComponent storageAttendant;
        private readonly Dictionary<Guid, StorageComponent> storages = new Dictionary<Guid, StorageComponent>();

        public ComponentManager(JalderiaServerData data)
        {
            this.data = data;
            directory = new DirectoryComponent(this, data);
            storageAttendant = new StorageAttendantComponent(this);
        }

        /// <summary>
        /// The SDK names a component by several flags: one with bits 60 to 62 added is a role of
        /// the component of the remaining bits.
        /// </summary>
        private IJalderiaComponent GetComponent(JalderiaComponentFlag componentFlag)
        {
            var component = (JalderiaComponentFlag)((long)componentFlag & ~(7L << 60));
            switch (component)
            {
                case JalderiaComponentFlag.Directory:
                    return directory;
                case JalderiaComponentFlag.StorageAttendant:
                    return storageAttendant;
                default:
                    throw new NotSupportedException(string.Format("component {0} is not served", componentFlag));
            }
        }

        internal IJalderiaStorage GetStorage(Guid storageId)
        {
            lock (storages)
            {
                StorageComponent storage;
                if (!storages.TryGetValue(storageId, out storage))
                {
                    var info = data.Storages.First(s => s.id == storageId);
                    storage = new StorageComponent(data, info);
                    storages.Add(storageId, storage);
                }
                return storage;
            }
        }

        // Jalderia.Common.IJalderiaComponentManager
        global::Jalderia.Common.JalderiaComponentFlag global::Jalderia.Common.IJalderiaComponentManager.ComponentMask { get { return JalderiaComponentFlag.Directory | JalderiaComponentFlag.StorageAttendant; } }
        global::System.Version global::Jalderia.Common.IJalderiaComponentManager.CommonVersion { get { return typeof(IJalderiaComponentManager).Assembly.GetName().Version; } }
        global::Jalderia.Base.SecurityMode global::Jalderia.Common.IJalderiaComponentManager.RoleBasedSecurity { get { return SecurityMode.None; } set { throw new NotSupportedException(); } }
        global::Jalderia.Base.ComponentState global::Jalderia.Common.IJalderiaComponentManager.ComponentState { get { return ComponentState.Started; } }
        global::Jalderia.Common.IJalderiaComponent global::Jalderia.Common.IJalderiaComponentManager.GetComponent(global::Jalderia.Common.JalderiaComponentFlag @componentFlag) { return GetComponent(componentFlag); }
        global::System.Boolean global::Jalderia.Common.IJalderiaComponentManager.GetLastTerminationResult(out global::System.Boolean @startAfterUnexpectedTermination) { throw new NotSupportedException(); }
    }

    public sealed class DirectoryComponent : ServedObject, IJalderiaDirectoryManager, IJalderiaStorageManager, IJalderiaComponent
    {
        private const string ProductInfo = ComponentManager.ProductInfo;
        private readonly ComponentManager manager;
        private readonly JalderiaServerData data;

        internal DirectoryComponent(ComponentManager manager, JalderiaServerData data)
        {
            this.manager = manager;
            this.data = data;
        }

        // Jalderia.Common.IJalderiaDirectoryManager
        event global::System.EventHandler<global::Jalderia.Common.ChangedEventArgs<global::Jalderia.Common.JalderiaComputerInfo>> global::Jalderia.Common.IJalderiaDirectoryManager.ComputerChanged { add { } remove { } }
        event global::System.EventHandler<global::Jalderia.Common.ChangedEventArgs<global::System.Collections.Generic.IEnumerable<global::System.Guid>>> global::Jalderia.Common.IJalderiaDirectoryManager.ComputersForciblyRemovedFromDb { add { } remove { } }
        event global::System.EventHandler<global::Jalderia.Common.ComputerStateChangedEventArgs> global::Jalderia.Common.IJalderiaDirectoryManager.ComputerStateChanged { add { } remove { } }
        void global::Jalderia.Common.IJalderiaDirectoryManager.AddComputer(ref global::Jalderia.Common.JalderiaComputerInfo @computerInfo) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaDirectioryResult<global::Jalderia.Common.JalderiaComputerInfo>> global::Jalderia.Common.IJalderiaDirectoryManager.AddComputers(global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaComputerInfo> @computersInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDirectoryManager.UpdateComputer(ref global::Jalderia.Common.JalderiaComputerInfo @computerInfo) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaDirectioryResult<global::Jalderia.Common.JalderiaComputerInfo>> global::Jalderia.Common.IJalderiaDirectoryManager.UpdateComputers(global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaComputerInfo> @computersInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDirectoryManager.GetComputer(ref global::Jalderia.Common.JalderiaComputerInfo @computerInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDirectoryManager.GetLocalComputer(out global::Jalderia.Common.JalderiaComputerInfo @computerInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDirectoryManager.GetAdminComputer(out global::Jalderia.Common.JalderiaComputerInfo @computerInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.GetDefaultSettings(out global::Jalderia.Common.JalderiaDefaultSettings @defaultSettings) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.RemoveComputer(global::System.Guid @computerId, global::System.Boolean @uninstall) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.RemoveComputer(global::System.Guid @computerId, global::System.Boolean @uninstall, global::System.Boolean @createUninstalTask) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.RemoveComputer(global::System.Collections.Generic.IEnumerable<global::System.Guid> @computersId, global::System.Boolean @uninstall, global::System.Boolean @createUninstalTask) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.RemoveComputer(global::System.Guid @computerId, global::Jalderia.Common.ComputerRemovalOptions @options) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.EnterToMaintenanceMode(global::System.Guid @computerId, global::System.Boolean @force) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.LeaveMaintenanceMode(global::System.Guid @computerId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaComputerInfo> global::Jalderia.Common.IJalderiaDirectoryManager.EnumComputers() { return new List<JalderiaComputerInfo>(data.Computers); }
        global::System.Collections.Generic.IList<global::Jalderia.Common.JalderiaComputerInfo> global::Jalderia.Common.IJalderiaDirectoryManager.EnumComputers(global::Jalderia.Base.SearchFilter @filter, global::Jalderia.Common.JalderiaSearchOrder[] @orders) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaComputerInfo> global::Jalderia.Common.IJalderiaDirectoryManager.EnumComputers(global::System.String @filters, global::System.String @orders) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.IdentifyComputer(ref global::Jalderia.Common.JalderiaComputerInfo @computerInfo) { throw new NotSupportedException(); }
        global::Jalderia.Common.IJalderiaComponentManager global::Jalderia.Common.IJalderiaDirectoryManager.GetComponentManager(global::System.Guid @computerId) { return manager; }
        global::Jalderia.Common.JalderiaComputerState global::Jalderia.Common.IJalderiaDirectoryManager.SetComputerState(global::System.Guid @computerId, global::Jalderia.Common.JalderiaComputerState @stateMask, global::System.Boolean @clear) { throw new NotSupportedException(); }
        global::Jalderia.Common.JalderiaComputerState global::Jalderia.Common.IJalderiaDirectoryManager.SetComputerState(global::System.Guid @computerId, global::Jalderia.Common.JalderiaComputerState @stateMask, global::Jalderia.Common.ComputerStateSetOptions @options) { throw new NotSupportedException(); }
        global::Jalderia.Common.IJalderiaNetworkNavigator global::Jalderia.Common.IJalderiaDirectoryManager.GetNetworkNavigator() { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.SetComputerAddress(global::System.Guid @computerId, global::System.String @address) { throw new NotSupportedException(); }
        global::System.Byte[] global::Jalderia.Common.IJalderiaDirectoryManager.CreateComputerCertificate(global::System.Guid @computerId, global::System.Byte[] @csr) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDirectoryManager.DeleteComputerCertificate(global::System.Guid @computerId) { throw new NotSupportedException(); }
        global::System.Byte[] global::Jalderia.Common.IJalderiaDirectoryManager.GetComputerCertificate(global::System.Guid @computerId) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaStorageManager
        event global::System.EventHandler<global::Jalderia.Common.ChangedEventArgs<global::Jalderia.Common.JalderiaStorageInfo>> global::Jalderia.Common.IJalderiaStorageManager.StorageChanged { add { } remove { } }
        void global::Jalderia.Common.IJalderiaStorageManager.AddStorage(ref global::Jalderia.Common.JalderiaStorageInfo @storageInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaStorageManager.UpdateStorage(ref global::Jalderia.Common.JalderiaStorageInfo @storageInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaStorageManager.GetStorage(ref global::Jalderia.Common.JalderiaStorageInfo @storageInfo) { var id = storageInfo.id; var found = data.Storages.Where(s => s.id == id).ToList(); if (found.Count == 0) return false; storageInfo = found[0]; return true; }
        global::System.Boolean global::Jalderia.Common.IJalderiaStorageManager.RemoveStorage(global::System.Guid @storageId) { throw new NotSupportedException(); }
        global::Jalderia.Common.JalderiaStorageInfo[] global::Jalderia.Common.IJalderiaStorageManager.EnumStorages() { return data.Storages.ToArray(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaStorageInfo> global::Jalderia.Common.IJalderiaStorageManager.EnumStorages(global::System.String @filters, global::System.String @orders) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaStorageInfo> global::Jalderia.Common.IJalderiaStorageManager.EnumComputerStorages(global::System.Guid @computerId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaStorageManager.SetStorageState(global::System.Guid @storageId, global::Jalderia.Common.StorageState @state, global::System.Boolean @clear, global::Jalderia.Common.StorageStateChangeOptions @flag) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaStorageManager.SetStorageState(global::System.Guid @storageId, global::Jalderia.Common.StorageState @state, global::Jalderia.Base.Storage.CheckCode @problemCode, global::System.Boolean @clear, global::Jalderia.Common.StorageStateChangeOptions @flag) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaStorageManager.SetStorageCaptured(global::System.Guid @storageId, global::System.Guid @taskId) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaComponent
        global::Jalderia.Common.IJalderiaComponentManager global::Jalderia.Common.IJalderiaComponent.ComponentManager { get { return manager; } }
        global::Jalderia.Common.JalderiaComponentFlag global::Jalderia.Common.IJalderiaComponent.ComponentFlag { get { return JalderiaComponentFlag.Directory; } }
        global::System.String global::Jalderia.Common.IJalderiaComponent.AssemblyVersion { get { throw new NotSupportedException(); } }
        global::System.String global::Jalderia.Common.IJalderiaComponent.AssemblyFileVersion { get { throw new NotSupportedException(); } }
        global::System.String global::Jalderia.Common.IJalderiaComponent.ProductInfo { get { return ProductInfo; } }
        global::System.DateTime global::Jalderia.Common.IJalderiaComponent.CreationTime { get { throw new NotSupportedException(); } }
        global::Jalderia.Base.ComponentState global::Jalderia.Common.IJalderiaComponent.ComponentState { get { return ComponentState.Started; } }
    }

    public sealed class StorageAttendantComponent : ServedObject, Jalderia.ObjectModel.StorageAttendant.IStorageAttendant, IJalderiaComponent
    {
        private const string ProductInfo = ComponentManager.ProductInfo;
        private readonly ComponentManager manager;

        internal StorageAttendantComponent(ComponentManager manager)
        {
            this.manager = manager;
        }

        // Jalderia.ObjectModel.StorageAttendant.IStorageAttendant
        global::Jalderia.ObjectModel.StorageServices.IStorageSessionCallback global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.StorageEventsCallback { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        global::Jalderia.Common.IJalderiaStorage global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.GetStorage(global::System.Guid @storageId) { return manager.GetStorage(storageId); }
        global::Jalderia.Common.IJalderiaStorage global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.GetStorage(global::System.Guid @storageId, out global::Jalderia.ObjectModel.Task @mountingTask) { throw new NotSupportedException(); }
        global::Jalderia.ObjectModel.Task global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.RemountStorage(global::System.Guid @storageId) { throw new NotSupportedException(); }
        global::Jalderia.Common.IJalderiaLocationAddressBuilder global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.GetStorageAddressBuilder(global::Jalderia.Common.JalderiaStorageMediumType @type, global::System.Collections.Hashtable @properties) { throw new NotSupportedException(); }
        global::Jalderia.Common.IJalderiaLocationAddressBuilder global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.GetStorageAddressBuilder(global::Jalderia.Common.JalderiaStorageMediumType @type, global::System.Collections.Hashtable @properties, global::Jalderia.Common.Security.JalderiaCredential @credential) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.StorageLocation> global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.LocateStorage(global::Jalderia.Common.JalderiaStorageMediumType @mediumType, global::System.String @path, global::System.Boolean @recursive, global::System.Collections.Hashtable @properties) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.StorageLocation> global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.LocateStorage(global::Jalderia.Common.JalderiaStorageMediumType @mediumType, global::System.String @path, global::System.Boolean @recursive, global::System.Collections.Hashtable @properties, global::Jalderia.Common.Security.JalderiaCredential @credential) { throw new NotSupportedException(); }
        void global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.ValidateStorageLicence(global::Jalderia.Common.IJalderiaStorage @storage) { throw new NotSupportedException(); }
        void global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.ValidateMetadataVersion(global::System.Object @versionedData) { throw new NotSupportedException(); }
        global::Jalderia.ObjectModel.StorageAttendant.OpenStorageResult global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.CaptureStorage(global::System.Guid @storageId, global::System.Guid @taskId) { throw new NotSupportedException(); }
        global::Jalderia.ObjectModel.TaskId global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.LaunchCheckIntegrity(global::System.String @policyName, global::System.Guid @storageId, global::System.Guid @catalogId, global::System.Guid[] @sessionIds, global::Jalderia.Common.CheckIntegrityMode @checkIntegrityMode) { throw new NotSupportedException(); }
        global::Jalderia.ObjectModel.TaskId global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.LaunchCheckIntegrity(global::System.String @policyName, global::System.Guid @storageId, global::System.Guid @catalogId, global::System.Guid[] @sessionIds, global::Jalderia.Common.CheckIntegrityMode @checkIntegrityMode, global::System.Boolean @useHash) { throw new NotSupportedException(); }
        global::Jalderia.ObjectModel.TaskId global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.LaunchArchiving(global::System.Guid @storageId, global::System.Guid @catalogId, global::System.Guid @sessionId, global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { throw new NotSupportedException(); }
        global::Jalderia.ObjectModel.TaskId global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.LaunchRetention(global::System.Guid @storageId, global::System.Guid @catalogId, global::System.Guid @sessionId) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.ObjectModel.StorageAttendant.IStorageAttendant.GetArchivingPolicyAndRule(global::System.Guid @storageId, global::System.Guid @catalogId, out global::Jalderia.Common.JalderiaPolicyInfo @archivingPolicy, out global::Jalderia.Common.JalderiaArchiveStorageRule @archvingRule) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaComponent
        global::Jalderia.Common.IJalderiaComponentManager global::Jalderia.Common.IJalderiaComponent.ComponentManager { get { return manager; } }
        global::Jalderia.Common.JalderiaComponentFlag global::Jalderia.Common.IJalderiaComponent.ComponentFlag { get { return JalderiaComponentFlag.StorageAttendant; } }
        global::System.String global::Jalderia.Common.IJalderiaComponent.AssemblyVersion { get { throw new NotSupportedException(); } }
        global::System.String global::Jalderia.Common.IJalderiaComponent.AssemblyFileVersion { get { throw new NotSupportedException(); } }
        global::System.String global::Jalderia.Common.IJalderiaComponent.ProductInfo { get { return ProductInfo; } }
        global::System.DateTime global::Jalderia.Common.IJalderiaComponent.CreationTime { get { throw new NotSupportedException(); } }
        global::Jalderia.Base.ComponentState global::Jalderia.Common.IJalderiaComponent.ComponentState { get { return ComponentState.Started; } }
    }

    public sealed class StorageComponent : ServedObject, IJalderiaStorage, IJalderiaDataCatalogManager, IJalderiaDataItemManager, IJalderiaDataStreamManager
    {
        private readonly JalderiaServerData data;
        private readonly JalderiaStorageInfo info;

        internal StorageComponent(JalderiaServerData data, JalderiaStorageInfo info)
        {
            this.data = data;
            this.info = info;
        }

        private IEnumerable<JalderiaDataCatalogInfo> Catalogs()
        {
            List<JalderiaDataCatalogInfo> catalogs;
            return data.Catalogs.TryGetValue(info.id, out catalogs) ? catalogs : new List<JalderiaDataCatalogInfo>();
        }

        private IEnumerable<JalderiaDataSessionInfo> Sessions(Guid catalogId)
        {
            List<JalderiaDataSessionInfo> sessions;
            return Catalogs().Any(c => c.id == catalogId) && data.Sessions.TryGetValue(catalogId, out sessions)
                ? sessions : new List<JalderiaDataSessionInfo>();
        }

        // Jalderia.Common.IJalderiaStorage
        global::Jalderia.Common.JalderiaStorageInfo global::Jalderia.Common.IJalderiaStorage.StorageInfo { get { return info; } }
        global::Jalderia.Common.JalderiaStorageOptions global::Jalderia.Common.IJalderiaStorage.StorageOptions { get { throw new NotSupportedException(); } }
        global::Jalderia.Common.IJalderiaStorageAttendant global::Jalderia.Common.IJalderiaStorage.StorageAttendant { get { throw new NotSupportedException(); } }
        void global::Jalderia.Common.IJalderiaStorage.GetStorageStatistics(out global::Jalderia.Common.JalderiaStorageStatistics @statistics) { throw new NotSupportedException(); }
        global::Jalderia.Common.IJalderiaStorageAddon global::Jalderia.Common.IJalderiaStorage.GetStorageAddon(global::Jalderia.Common.JalderiaStorageAddonType @addonType) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaStorage.RegisterStorageAddon(global::Jalderia.Common.JalderiaStorageAddonType @addonType, global::Jalderia.Common.IJalderiaStorageAddon @addon) { throw new NotSupportedException(); }
        global::System.Int64 global::Jalderia.Common.IJalderiaStorage.GetFreeSpace() { throw new NotSupportedException(); }
        global::System.Int64 global::Jalderia.Common.IJalderiaStorage.GetTotalSpace() { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.ArchiveCatalog> global::Jalderia.Common.IJalderiaStorage.GetActualArchiveCatalogList() { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaStorage.IsSimilarStorage(global::Jalderia.Common.JalderiaStorageInfo @comparingStorageInfo) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaDataSessionManager
        void global::Jalderia.Common.IJalderiaDataSessionManager.CreateSession(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.CopySession(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.ReplicateSession(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo, global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaDataItemInfo> @items, global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaDataStreamInfo> @streams) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.RepairSession(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo, global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaDataItemInfo> @items, global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaDataStreamInfo> @streams) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.SetSessionArchived(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Guid @archiveCatalogId, global::System.DateTime @archivingTimeStamp, global::System.Boolean @writeToMedium) { throw new NotSupportedException(); }
        global::Jalderia.Common.JalderiaDataSessionInfo[] global::Jalderia.Common.IJalderiaDataSessionManager.GetParentSessionsIds(global::System.Guid @catalogId, global::System.Guid @sessionId) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataSessionManager.GetSession(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { var id = sessionInfo.id; var found = Sessions(catalogId).Where(x => x.id == id).ToList(); if (found.Count == 0) return false; sessionInfo = found[0]; return true; }
        void global::Jalderia.Common.IJalderiaDataSessionManager.DeleteSession(global::System.Guid @catalogId, global::System.Guid @seesionId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.DeleteSession(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Boolean @removeEmptyCatalog) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.UpdateSessionProperties(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Collections.Hashtable @properties) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.UpdateSessionProperties(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Collections.Hashtable @properties, global::System.DateTime? @taskTiming, global::System.Guid? @taskAktivityId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.CompleteSession(global::System.Guid @catalogId, global::System.Guid @sessionId, global::Jalderia.Common.ISessionCompleteHandler @handler) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataSessionInfo> global::Jalderia.Common.IJalderiaDataSessionManager.EnumItemSessions(global::System.Guid @catalogId, global::System.String[] @path, global::System.String @name) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataSessionInfo> global::Jalderia.Common.IJalderiaDataSessionManager.EnumSessions(global::System.Guid @catalogId) { return new List<JalderiaDataSessionInfo>(Sessions(catalogId)); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataSessionManager.IsCompletedSession(global::System.Guid @catalogId, global::System.Guid @sessionId) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataSessionManager.GetLastSession(global::System.Guid @catalogId, global::Jalderia.Base.Storage.BackupType @backupType, out global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataSessionManager.GetLastCompletedSession(global::System.Guid @catalogId, global::Jalderia.Base.Storage.BackupType @backupType, out global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataSessionManager.GetLastCompletedSessionByTime(global::System.Guid @catalogId, global::System.DateTime @creationTime, out global::Jalderia.Common.JalderiaDataSessionInfo @sessionInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataSessionManager.CloneSession(global::System.Guid @catalogId, global::System.Guid @sessionId, out global::System.Guid @clonedSessionId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::System.Guid> global::Jalderia.Common.IJalderiaDataSessionManager.EnumSessionIds(global::System.Guid @catalogId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Base.Vss.VssWriterInfo> global::Jalderia.Common.IJalderiaDataSessionManager.GetVssMetaInfo(global::System.Guid @catalogId, global::System.Guid @sessionId) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaDataCatalogManager
        void global::Jalderia.Common.IJalderiaDataCatalogManager.CreateCatalog(ref global::Jalderia.Common.JalderiaDataCatalogInfo @catalogInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataCatalogManager.UpdateCatalog(ref global::Jalderia.Common.JalderiaDataCatalogInfo @catalogInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataCatalogManager.DeleteCatalog(global::System.Guid @catalogId) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataCatalogManager.GetCatalog(ref global::Jalderia.Common.JalderiaDataCatalogInfo @catalogInfo) { var id = catalogInfo.id; var found = Catalogs().Where(c => c.id == id).ToList(); if (found.Count == 0) return false; catalogInfo = found[0]; return true; }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataCatalogInfo> global::Jalderia.Common.IJalderiaDataCatalogManager.EnumCatalogs() { return new List<JalderiaDataCatalogInfo>(Catalogs()); }
        void global::Jalderia.Common.IJalderiaDataCatalogManager.SetArchiveCatalogState(global::System.Guid @archiveCatalogId, global::Jalderia.Base.Storage.ArchiveCatalogState @newState) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaDataItemManager
        void global::Jalderia.Common.IJalderiaDataItemManager.CreateItem(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataItemInfo @itemInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataItemManager.CopyItem(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataItemInfo @itemInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataItemManager.GetItem(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataItemInfo @itemInfo) { var id = itemInfo.id; var found = data.Items.Where(i => i.id == id).ToList(); if (found.Count == 0) return false; itemInfo = found[0]; return true; }
        void global::Jalderia.Common.IJalderiaDataItemManager.DeleteItem(global::System.Guid @catalogId, global::System.Guid @itemId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataItemManager.UpdateItemProperties(global::System.Guid @catalogId, global::System.Guid @itemId, global::System.Collections.Hashtable @properties) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataItemManager.CompleteItem(global::System.Guid @catalogId, global::System.Guid @itemId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataItemInfo> global::Jalderia.Common.IJalderiaDataItemManager.EnumSessionItems(global::System.Guid @catalogId, global::System.Guid @sessionId) { return data.Items.Where(i => i.sessionId == sessionId && Sessions(catalogId).Any(x => x.id == sessionId)).ToList(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataItemInfo> global::Jalderia.Common.IJalderiaDataItemManager.EnumItems(global::System.Guid @catalogId, global::System.Guid @parentId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataItemInfo> global::Jalderia.Common.IJalderiaDataItemManager.EnumItems(global::System.Guid @catalogId, global::System.String[] @path, global::System.DateTime @taskTimingBegin, global::System.DateTime @taskTimingEnd) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataItemInfo> global::Jalderia.Common.IJalderiaDataItemManager.EnumLastItems(global::System.Guid @catalogId, global::System.String[] @path, global::System.DateTime @taskTimingBegin, global::System.DateTime @taskTimingEnd) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataItemManager.GetLastItem(global::System.Guid @catalogId, global::Jalderia.Base.Storage.BackupType @backupType, global::System.String[] @path, global::System.String @name, out global::Jalderia.Common.JalderiaDataItemInfo @itemInfo) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataItemManager.IsCompletedItem(global::System.Guid @catalogId, global::System.Guid @itemId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataItemManager.MarkBuriedItems(global::System.Guid @catalogId, global::System.String[] @parent, global::System.String[] @names, global::System.Boolean @final) { throw new NotSupportedException(); }
        // Jalderia.Common.IJalderiaDataStreamManager
        void global::Jalderia.Common.IJalderiaDataStreamManager.CreateStream(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataStreamInfo @streamInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataStreamManager.CopyStream(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataStreamInfo @streamInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataStreamManager.CreateStream(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataStreamInfo @streamInfo, global::Jalderia.Base.Storage.BackupType @parentBackupType) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataStreamManager.GetStream(global::System.Guid @catalogId, ref global::Jalderia.Common.JalderiaDataStreamInfo @streamInfo) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataStreamManager.DeleteStream(global::System.Guid @catalogId, global::System.Guid @streamId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataStreamManager.UpdateStreamProperties(global::System.Guid @catalogId, global::System.Guid @streamId, global::System.Collections.Hashtable @properties) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataStreamManager.CompleteStream(global::System.Guid @catalogId, global::System.Guid @streamId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.List<global::Jalderia.Common.JalderiaDataStreamInfo> global::Jalderia.Common.IJalderiaDataStreamManager.EnumStreams(global::System.Guid @catalogId, global::System.Guid @itemId) { return data.Streams.Where(x => x.itemId == itemId).ToList(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataStreamManager.IsCompletedStream(global::System.Guid @catalogId, global::System.Guid @streamId) { throw new NotSupportedException(); }
        global::System.Boolean global::Jalderia.Common.IJalderiaDataStreamManager.GetLastStream(global::System.Guid @catalogId, global::Jalderia.Base.Storage.BackupType @backupType, global::System.String[] @itemPath, global::System.String @itemName, global::System.String @streamName, out global::Jalderia.Common.JalderiaDataStreamInfo @streamInfo) { throw new NotSupportedException(); }
        global::Jalderia.Common.JalderiaDataStreamInfo[] global::Jalderia.Common.IJalderiaDataStreamManager.GetChildStreams(global::System.Guid @catalogId, global::System.Guid @streamId) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.DataStreamFile> global::Jalderia.Common.IJalderiaDataStreamManager.GetStreamFiles(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Guid @itemId, global::System.Guid @streamId) { throw new NotSupportedException(); }
        global::Jalderia.Common.DataStreamFile global::Jalderia.Common.IJalderiaDataStreamManager.CreateStreamFile(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Guid @itemId, global::System.Guid @streamId, global::Jalderia.Common.DataStreamFile @file) { throw new NotSupportedException(); }
        global::Jalderia.Common.JalderiaDataStreamInfo global::Jalderia.Common.IJalderiaDataStreamManager.CreateMetaStream(global::System.Guid @catalogId, global::System.Guid @itemId, global::System.String @streamName, global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaMetaItemInfo> @metaItems) { throw new NotSupportedException(); }
        global::System.Collections.Generic.IEnumerable<global::Jalderia.Common.JalderiaMetaItemInfo> global::Jalderia.Common.IJalderiaDataStreamManager.ReadMetaStream(global::System.Guid @catalogId, global::System.Guid @streamId) { throw new NotSupportedException(); }
        void global::Jalderia.Common.IJalderiaDataStreamManager.SetStreamHash(global::System.Guid @catalogId, global::System.Guid @sessionId, global::System.Guid @itemId, global::System.Guid @streamId, global::Jalderia.Base.Storage.Hash.Hash @hash) { throw new NotSupportedException(); }
    }
}
