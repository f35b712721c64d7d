/*
 * Gives one computer typed views of its backup-related meta items by delegating to three navigator
 * components fetched lazily from the computer's ComponentManager. The physical agent navigator
 * feeds the Hyper-V, volume, SQL Server, SharePoint and Exchange queries, which call EnumMetaItems
 * with a path whose first element is an application type name and then wrap the results. The
 * vSphere navigator serves filtered enumeration and inventory-tree operations. The backup item
 * navigator resolves virtual machines and their volumes from slash-separated inventory paths. The
 * physical-agent and vSphere enumeration queries return an empty collection when their navigator
 * is unavailable, and the three lazy getters share one lock object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalderia.Common;
using Jalderia.ObjectModel.Esx;
using Jalderia.Sdk.Directory.Esx;
using Jalderia.Sdk.FileSystem;
using Jalderia.Sdk.Searching;
using Jalderia.Base;

namespace Jalderia.Sdk.Directory
{
    /// <summary>
    /// Built inside this assembly through the internal constructor and bound to a single Computer
    /// for its lifetime.
    /// </summary>
    public sealed class MetaItemNavigator
    {
        /// <summary>
        /// Source of the ComponentManager that each lazy navigator getter asks; it is set once in
        /// the constructor.
        /// </summary>
        private readonly Computer computer;

        /// <summary>
        /// Backing fields for the lazy properties below. They stay null until the matching getter
        /// first obtains a non-null component, so code that reads a field directly (as the vSphere
        /// wrappers do with esxNavigator) must run the getter first.
        /// </summary>
        private Jalderia.Common.IJalderiaMetaItemNavigator physicalAgentNavigator;
        private IEsxMetaItemNavigator esxNavigator;
        private IJalderiaBackupItemNavigator backupItemNavigator;

        /// <summary>
        /// A single lock is shared by all three lazy getters, so first-time initialisation of any
        /// navigator waits on the others.
        /// </summary>
        private readonly object latch = new object();

        internal MetaItemNavigator(Computer computer)
        {
            this.computer = computer;
        }

        /// <summary>
        /// EnumMetaItems is called once per read, but the result is a deferred LINQ query. The
        /// TypeId == 8 filter and the HypeVMachineMetaItem construction rerun on every enumeration
        /// of the result, producing new wrapper objects each time. If the navigator or its result
        /// is null, an empty list is returned.
        /// </summary>
        public IEnumerable<HypeVMachineMetaItem> HyperVMachines
        {
            get {
                IEnumerable<HypeVMachineMetaItem> machines = new List<HypeVMachineMetaItem>();
                if (this.PhysicalAgentNavigator != null)
                {
                    IEnumerable<JalderiaMetaItemInfo> enumMetaItems = this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsHyperV.ToString() });
                    if (enumMetaItems != null)
                    {
                        machines = from jalderiaMetaItemInfo in enumMetaItems
                                   where jalderiaMetaItemInfo.TypeId == 8
                                   select new HypeVMachineMetaItem(jalderiaMetaItemInfo);
                    }
                }
                return machines;
            }
        }

        /// <summary>
        /// Same pattern as HyperVMachines: items under the Volume application type are kept only
        /// when TypeId is 2, and the filter runs again each time the result is enumerated.
        /// </summary>
        public IEnumerable<VolumeMetaItem> Volumes
        {
            get
            {
                IEnumerable<VolumeMetaItem> volumes = new List<VolumeMetaItem>();
                if (this.PhysicalAgentNavigator != null)
                {
                    IEnumerable<JalderiaMetaItemInfo> enumMetaItems = this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.Volume.ToString() });

                    if (enumMetaItems != null)
                    {
                        volumes = from jalderiaMetaItemInfo in enumMetaItems
                                  where jalderiaMetaItemInfo.TypeId == 2
                                  select new VolumeMetaItem(jalderiaMetaItemInfo);
                    }
                }
                return volumes;
            }
        }

        /// <summary>
        /// Walks two levels. Each top-level SQL Server item is added and is immediately followed by
        /// the children returned for the path [MsSqlServer, instance name]. For instance A
        /// (databases a1, a2) and instance B (b1), the list is A, a1, a2, B, b1, at the cost of one
        /// extra EnumMetaItems call per instance. No TypeId filter is applied at either level.
        /// </summary>
        public IEnumerable<SqlMetaItem> MsSqlServerObjects
        {
            get
            {
                List<SqlMetaItem> mssqlObjects = new List<SqlMetaItem>();
                if (this.PhysicalAgentNavigator != null)
                {
                    IEnumerable<JalderiaMetaItemInfo> mssqlInstances = this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsSqlServer.ToString() });

                    if (mssqlInstances != null)
                    {
                        foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in mssqlInstances)
                        {
                            mssqlObjects.Add(new SqlMetaItem(jalderiaMetaItemInfo));
                            IEnumerable<JalderiaMetaItemInfo> databaseItems = this.PhysicalAgentNavigator.EnumMetaItems(new[] {JalderiaAgentApplicationType.MsSqlServer.ToString(),
                                                                                                                          jalderiaMetaItemInfo.Name});
                            if (databaseItems != null)
                            {
                                foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo1 in databaseItems)
                                {
                                    mssqlObjects.Add(new SqlMetaItem(jalderiaMetaItemInfo1));
                                }
                            }
                        }
                    }
                }
                return mssqlObjects;
            }
        }

        public IEnumerable<SharePointMetaItem> MsSharePointComponents
        {
            get
            {
                // Wraps every item under the SharePoint application type without any TypeId
                // filter; the list is built eagerly, not deferred.
                var sharepointDbs = new List<SharePointMetaItem>();

                if (this.PhysicalAgentNavigator != null)
                {
                    IEnumerable<JalderiaMetaItemInfo> sharePointComponents = this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsSharePoint.ToString() });

                    if (sharePointComponents != null)
                    {
                        foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in sharePointComponents)
                        {
                            sharepointDbs.Add(new SharePointMetaItem(jalderiaMetaItemInfo));
                        }
                    }
                }
                return sharepointDbs;

            }
        }

        public IEnumerable<SqlMetaItem> MsSqlServerInstances
        {
            get
            {
                // Gives only the top level of what MsSqlServerObjects returns: the same first
                // call, without the per-instance child enumeration.
                List<SqlMetaItem> mssqlObjects = new List<SqlMetaItem>();
                if (this.PhysicalAgentNavigator != null)
                {
                    IEnumerable<JalderiaMetaItemInfo> mssqlInstances = this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsSqlServer.ToString() });

                    if (mssqlInstances != null)
                    {
                        foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in mssqlInstances)
                        {
                            mssqlObjects.Add(new SqlMetaItem(jalderiaMetaItemInfo));
                        }
                    }
                }
                return mssqlObjects;
            }
        }

        #region Lazy loading properties

        /// <summary>
        /// Double-checked lazy initialisation: the unlocked check avoids taking the lock once the
        /// field is set, and the second check inside the lock stops two racing threads from both
        /// calling GetComponent. If GetComponent yields null, the field stays null and every later
        /// read locks and asks again. The cast throws InvalidCastException if the component does
        /// not implement the interface.
        /// </summary>
        private IJalderiaMetaItemNavigator PhysicalAgentNavigator
        {
            get
            {
                if (this.physicalAgentNavigator == null)
                {
                    lock (this.latch)
                    {
                        if (this.physicalAgentNavigator == null)
                        {
                            this.physicalAgentNavigator =
                                (IJalderiaMetaItemNavigator) this.computer.ComponentManager.GetComponent(JalderiaComponentFlag.PhysicalAgent);
                        }
                    }
                }
                return this.physicalAgentNavigator;
            }
        }

        /// <summary>
        /// Same double-checked pattern for the component registered under the Esx flag; the
        /// enumeration methods also cast it to IJalderiaMetaItemNavigator.
        /// </summary>
        private IEsxMetaItemNavigator VsphereNavigator
        {
            get
            {
                if (this.esxNavigator == null)
                {
                    lock (this.latch)
                    {
                        if (this.esxNavigator == null)
                        {
                            this.esxNavigator =
                               (IEsxMetaItemNavigator)this.computer.ComponentManager.GetComponent(JalderiaComponentFlag.Esx);
                        }
                    }
                }
                return this.esxNavigator;
            }
        }

        /// <summary>
        /// Same double-checked pattern, with the component cast to IJalderiaBackupItemNavigator.
        /// </summary>
        private IJalderiaBackupItemNavigator BackupItemNavigator
        {
            get
            {
                if (this.backupItemNavigator == null)
                {
                    lock (this.latch)
                    {
                        if (this.backupItemNavigator == null)
                        {
                            this.backupItemNavigator =
                               (IJalderiaBackupItemNavigator)this.computer.ComponentManager.GetComponent(JalderiaComponentFlag.Esx);
                        }
                    }
                }
                return this.backupItemNavigator;
            }
        }
        #endregion

        #region Exchange related

        /// <summary> Gets the Exchange 2007 databases for the specified storage group. </summary>
        /// <param name="storageGroupName">The name of the Exchange storage group (please, use complete name like Microsoft Exchange/Second Storage Group)</param>
        public IEnumerable<ExchangeMetaItem> GetExchange2007Databases(string storageGroupName)
        {
            // Enumerates the children of the path [MsExchange, storageGroupName] and keeps only
            // items with TypeId 9. The storage group name is passed unchanged as the second path
            // element.
            var databases = new List<ExchangeMetaItem>();

            if (this.PhysicalAgentNavigator != null)
            {
                IEnumerable<JalderiaMetaItemInfo> exchageDatabases = 
                    this.PhysicalAgentNavigator.EnumMetaItems(new[] {JalderiaAgentApplicationType.MsExchange.ToString(), storageGroupName});

                if (exchageDatabases != null)
                {
                    foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in exchageDatabases)
                    {
                        if (jalderiaMetaItemInfo.TypeId == 9)
                        {
                            databases.Add(new ExchangeMetaItem(jalderiaMetaItemInfo));
                        }
                    }
                }
            }
            return databases;
        }

        /// <summary> Gets the Exchange 2007 storage groups. </summary>
        public IEnumerable<ExchangeMetaItem> GetExchange2007StorageGroups()
        {
            var dbs = new List<ExchangeMetaItem>();

            if (this.PhysicalAgentNavigator != null)
            {
                // Reads the top level under MsExchange; GetExchange2010Databases makes the same
                // call and differs only in the TypeId it keeps.
                IEnumerable<JalderiaMetaItemInfo> exchangeDatabases = 
                    this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsExchange.ToString() });

                if (exchangeDatabases != null)
                {
                    foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in exchangeDatabases)
                    {
                        //Exchange 2007 Storage group type ID.
                        if (jalderiaMetaItemInfo.TypeId == 6)
                        {
                            dbs.Add(new ExchangeMetaItem(jalderiaMetaItemInfo));
                        }
                    }
                }
            }
            return dbs;
        }

        /// <summary> Gets the Exchange 2010 databases. </summary>
        public IEnumerable<ExchangeMetaItem> GetExchange2010Databases()
        {
            var databases = new List<ExchangeMetaItem>();

            if (this.PhysicalAgentNavigator != null)
            {
                // Repeats the top-level enumeration of GetExchange2007StorageGroups but keeps
                // TypeId 7 items, so each call asks the navigator again.
                IEnumerable<JalderiaMetaItemInfo> exchangeDatabases = 
                    this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsExchange.ToString() });

                if (exchangeDatabases != null)
                {
                    foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in exchangeDatabases)
                    {
                        if (jalderiaMetaItemInfo.TypeId == 7)
                        {
                            databases.Add(new ExchangeMetaItem(jalderiaMetaItemInfo));
                        }
                    }
                }
            }
            return databases;
        }

        public IEnumerable<SqlMetaItem> MsSqlServerDatabases(string mssqlServerInstance)
        {
            // Equivalent to the second level of MsSqlServerObjects for one instance. Every
            // returned child is wrapped without TypeId filtering, and a null navigator result
            // gives an empty list.
            var databases = new List<SqlMetaItem>();

            if (this.PhysicalAgentNavigator != null)
            {
                IEnumerable<JalderiaMetaItemInfo> mssqlServerDatabases =
                    this.PhysicalAgentNavigator.EnumMetaItems(new[] { JalderiaAgentApplicationType.MsSqlServer.ToString(), mssqlServerInstance });

                if (mssqlServerDatabases != null)
                {
                    foreach (JalderiaMetaItemInfo jalderiaMetaItemInfo in mssqlServerDatabases)
                    {
                        databases.Add(new SqlMetaItem(jalderiaMetaItemInfo));
                    }
                }
            }
            return databases;
        }

        #endregion

        #region Enumerate metaitems

        /// <summary> Enumerates meta items by provided filter.</summary>
        public IEnumerable<VSphereMetaItem> EnumVsphereMetaItems(string[] connectionPoint, SearchFilter<VSphereMetaItemFields> filter)
        {
            // A null connection point is rejected before the filter check, so the call below
            // passes it on only when it is non-null.
            if (connectionPoint == null)
            {
                throw new ArgumentNullException(@"Parameter connectionPoint cannot be null");
            }

            // A null filter falls back to the overload that calls the one-argument EnumMetaItems.
            if (filter == null)
            {
                return this.EnumVsphereMetaItems(connectionPoint);
            }

            var metaitems = new List<VSphereMetaItem>();

            if (this.VsphereNavigator != null)
            {
                // Reading VsphereNavigator first ensures esxNavigator is populated before it is
                // handed to each VSphereMetaItem below. Only filter.JalderiaSearchFilter is passed
                // on, with null for the other two arguments.
                IEnumerable<JalderiaMetaItemInfo> enumMetaItems = ((IJalderiaMetaItemNavigator)this.VsphereNavigator).EnumMetaItems(connectionPoint, null, filter.JalderiaSearchFilter, null);

                if (enumMetaItems != null)
                {
                    // The foreach casts each element to EsxMetaItemInfo, so an item of any other
                    // type throws InvalidCastException inside the loop.
                    foreach (EsxMetaItemInfo esxMetaItem in enumMetaItems)
                    { 
                        metaitems.Add(new VSphereMetaItem(esxMetaItem, this.esxNavigator));
                    }    
                }
            }
            return metaitems;
        }

        /// <summary> Enumerates meta items by provided filter.</summary>
        public IEnumerable<VSphereMetaItem> EnumVsphereMetaItems(string[] connectionPoint)
        {
            // Builds the list eagerly and returns it empty when the navigator or its result is
            // null.
            var metaitems = new List<VSphereMetaItem>();

            if (this.VsphereNavigator != null)
            {
                IEnumerable<JalderiaMetaItemInfo> enumMetaItems = ((IJalderiaMetaItemNavigator)this.VsphereNavigator).EnumMetaItems(connectionPoint);

                if (enumMetaItems != null)
                {
                    foreach (EsxMetaItemInfo esxMetaItem in enumMetaItems)
                    {
                        metaitems.Add(new VSphereMetaItem(esxMetaItem, this.esxNavigator));
                    }
                }
            }
            return metaitems;
        }

        /// <summary> Expands item by path inside Vsphere inventory.</summary>
        public VSphereMetaItem ExpandVsphereItem(string vphereServer, string vsphereItemName, EnumOptions options)
        {
            // GetVsphereInventoryTree reads VsphereNavigator, which also fills the esxNavigator
            // field passed to the wrapper on the next line. The tree does the expansion, and this
            // method only wraps the returned item.
            IEsxInventoryTree tree = this.GetVsphereInventoryTree(vphereServer);

            return new VSphereMetaItem(tree.Expand(vsphereItemName, options), esxNavigator);
        }

        /// <summary> Collapses next level of already expanded item.</summary>
        public void Collapse(string vphereServer, string vsphereItemName)
        {
            IEsxInventoryTree tree = GetVsphereInventoryTree(vphereServer);

            tree.Collapse(vsphereItemName);
        }

        /// <summary>Returns host by provided DNS name.</summary>
        /// <param name="vphereServer">The name of the Vsphere server.</param>
        /// <param name="hostDnsName">The name of the host.</param>
        public HostMetaItem FindHostByDnsName(string vphereServer, string hostDnsName)
        {
            IEsxInventoryTree tree = GetVsphereInventoryTree(vphereServer);
            // The tree performs the DNS lookup; the result is wrapped together with the
            // esxNavigator initialised by the preceding tree fetch.
            return new HostMetaItem(tree.FindHostByDnsName(hostDnsName), esxNavigator);
        }

        /// <summary>Gets metaitem info of VPHERE by the list of iventory paths.</summary>
        public Dictionary<string, VSphereMetaItem> GetVsphereMetaItems(string vphereServer, IEnumerable<string> metaItemNames, EnumOptions options)
        {
            // Keys come straight from the tree's dictionary, so they are unique and Add cannot
            // meet a duplicate. Each value is wrapped with the now-initialised esxNavigator.
            IEsxInventoryTree tree = GetVsphereInventoryTree(vphereServer);
            IDictionary<string, EsxMetaItemInfo> metaitems = tree.Get(metaItemNames, options);

            var retMetaitems = new Dictionary<string, VSphereMetaItem>();

            foreach (var kvPair in metaitems)
            {
                retMetaitems.Add(kvPair.Key, new VSphereMetaItem(kvPair.Value, this.esxNavigator));
            }

            return retMetaitems;
        }
        #endregion

        /// <summary> Enumerates volumes for backup item.</summary>
        /// <param name="connectionPoint">Connection point path (vsphere server).</param>
        /// <param name="virtualMachineInventoryPath">Inventory path for virtual machine parent folder.</param>
        public List<VolumeInfo> EnumBackupItems(string connectionPoint, string virtualMachineInventoryPath)
        {
            // Splits the path into parent segments and a final machine name, then puts the
            // connection point in front. For example, connectionPoint "vc1" with path "DC/vm/Web"
            // gives machineName "Web" and parent path [vc1, DC, vm].
            var paths = virtualMachineInventoryPath.Split('/').ToList();
            string machineName = paths.Last<string>();
            paths.Remove(machineName);
            paths.Insert(0, connectionPoint);

            // Looks up the machine among the parent's children by exact, case-sensitive display
            // text and takes the first match.
            var machine = BackupItemNavigator.EnumBackupItems(paths.ToArray()).FirstOrDefault(i => i.text == machineName);

            // The machine's name property, not its display text, identifies it in the next path.
            if (String.IsNullOrEmpty(machine.name))
            {
                throw new ApplicationException(string.Format("There are no virtual machines found by path {0} with name {1}", string.Join("/", paths.ToArray()), machineName));
            }

            // The volume listing is read from [connection point, parent segments, machine.name,
            // "Volumes"], for example [vc1, DC, vm, the machine's name, Volumes].
            paths.AddRange(new List<string>() { machine.name, "Volumes" });

            var items = BackupItemNavigator.EnumBackupItems(paths.ToArray()); 
            // A null volume listing is returned as null, not as an empty list.
            if (items == null)
            {
                return null;
            }

            var volumes = new List<VolumeInfo>();

            foreach (var item in items)
            {
                // Sizes are cluster counts times bytes per cluster: 1000 free clusters of 4096
                // bytes give a FreeSpace of 4,096,000. If either key is missing, the value is 0. A
                // missing file system gives an empty string, a missing uuid gives null, and the
                // label is the item's display text.
                var v = new VolumeInfo
                {
                    FileSystem = item.tag.ContainsKey("volume.fs") ? item.tag["volume.fs"].ToString() : string.Empty,
                    FreeSpace =
                        (ulong)
                        (item.tag.ContainsKey("volume.freeClusters") && item.tag.ContainsKey("volume.bytesPerCluster")
                             ? Convert.ToUInt64(item.tag["volume.freeClusters"].ToString()) *
                               Convert.ToUInt64(item.tag["volume.bytesPerCluster"].ToString())
                             : 0),
                    Size =
                        (ulong)
                        (item.tag.ContainsKey("volume.totalClusters") && item.tag.ContainsKey("volume.bytesPerCluster")
                             ? Convert.ToUInt64(item.tag["volume.totalClusters"]) *
                               Convert.ToUInt64(item.tag["volume.bytesPerCluster"])
                             : 0),
                    Label = item.text,
                    Uuid =
                        item.tag.ContainsKey("volume_group_volume.uuid")
                            ? item.tag["volume_group_volume.uuid"].ToString()
                            : null
                };

                // Disk, partition and volume numbers are read only when VolumeInfo reports the
                // volume as not logical. These three tags are read without a ContainsKey check and
                // parsed with UInt32.Parse, which throws FormatException on non-numeric text.
                if (!v.Logical)
                {
                    v.DiskNumber = UInt32.Parse(item.tag["volume.diskN"].ToString());
                    v.PartitionNumber = UInt32.Parse(item.tag["partition.number"].ToString());
                    v.VolumeNumber = UInt32.Parse(item.tag["volume.number"].ToString());
                }

                volumes.Add(v);
            }
            return volumes;
        }

        /// <summary> Gets the virtual machine info. </summary>
        /// <param name="connectionPoint">Connection point path (vsphere server).</param>
        /// <param name="virtualMachineInventoryPath">Inventory path for parent folder.</param>
        public VirtualMachineInfo GetVirtualMachineInfo(string connectionPoint, string virtualMachineInventoryPath)
        {
            // Uses the same path split and exact-text lookup as EnumBackupItems, and the requested
            // machine name becomes the result's Text.
            var paths = virtualMachineInventoryPath.Split('/').ToList();
            string machineName = paths.Last<string>();
            paths.Remove(machineName);
            paths.Insert(0, connectionPoint);

            var machine = BackupItemNavigator.EnumBackupItems(paths.ToArray()).FirstOrDefault(i => i.text == machineName);

            // A machine not found is reported in the same way as in EnumBackupItems.
            if (String.IsNullOrEmpty(machine.name))
            {
                throw new ApplicationException(string.Format("There are no virtual machines found by path {0} with name {1}", string.Join("/", paths.ToArray()), machineName));
            }

            return ConvertMachineInfo(machine, machineName);
        }

        /// <summary> Gets the virtual machine info list. </summary>
        /// <param name="connectionPoint">Connection point path (vsphere server).</param>
        /// <param name="commonInventoryPath">Inventory path for parent folder.</param>
        /// <param name="machineNames">Name of machines in organized in a common folder in inventory tree </param>
        public List<VirtualMachineInfo> GetVirtualMachineInfos(string connectionPoint, string commonInventoryPath, string[] machineNames)
        {
            // Unlike the single-machine lookup, the whole common path is the parent; no segment is
            // split off as a machine name.
            var paths = commonInventoryPath.Split('/').ToList();
            paths.Insert(0, connectionPoint);

            var machines = BackupItemNavigator.EnumBackupItems(paths.ToArray());
            var result = new List<VirtualMachineInfo>();
            // Names are matched ignoring case, and each match is converted with the requested name
            // as Text, so "web1" matching item "Web1" yields Text "web1". A name matching several
            // items adds several entries, a name matching none adds nothing, and results follow
            // the order of machineNames.
            foreach (var machineName in machineNames)
            {
                result.AddRange(machines.Where(i => i.text.Equals(machineName, StringComparison.OrdinalIgnoreCase))
                                        .Select(i => ConvertMachineInfo(i, machineName)));
            }

            return result;
        }

        /// <summary> Gets the virtual machine info list. </summary>
        /// <param name="connectionPoint">Connection point path (vsphere server).</param>
        /// <param name="inventoryPath">Inventory path for parent folder.</param>
        public List<VirtualMachineInfo> GetVirtualMachineInfos(string connectionPoint, string inventoryPath)
        {
            // The whole path is treated as the parent folder, with the connection point put in
            // front.
            var paths = inventoryPath.Split('/').ToList();
            paths.Insert(0, connectionPoint);

            var machines = BackupItemNavigator.EnumBackupItems(paths.ToArray());
            var result = new List<VirtualMachineInfo>();

            // Keeps children whose "type" tag, cast to JalderiaBackupItemEsxTypes, is
            // VirtualMachine; items without the tag are skipped. Each kept item uses its own
            // display text as Text.
            result.AddRange(machines.Where(i => i.tag.ContainsKey("type") && 
                                                (JalderiaBackupItemEsxTypes)i.tag["type"] == JalderiaBackupItemEsxTypes.VirtualMachine)
                                    .Select(i => ConvertMachineInfo(i, i.text)));

            return result;
        }

        /// <summary>
        /// Maps a backup item's tag values onto VirtualMachineInfo. The text argument is written to
        /// Text unchanged, so callers choose between the requested name and the item's display
        /// text.
        /// </summary>
        private VirtualMachineInfo ConvertMachineInfo(JalderiaBackupItemInfo machineInfo, string text)
        {
            // A non-null disk tag is cast to a JalderiaEsxVmGuestDiskInfo array, and each entry is
            // copied into a DiskInfo with its capacity, path and free space. A null tag leaves
            // Disks as an empty array.
            var disks = machineInfo.tag["guest.disk"];
            var diskList = new List<DiskInfo>();
            if (disks != null)
            {
                foreach (var disk in (JalderiaEsxVmGuestDiskInfo[])disks)
                {
                    diskList.Add(new DiskInfo()
                    {
                        Capacity = disk.capacity,
                        DiskPath = disk.diskPath,
                        FreeSpace = disk.freeSpace
                    });
                }
            }

            var hostName = machineInfo.tag["guest.hostName"];
            var id = machineInfo.tag["id"];
            var connectionState = machineInfo.tag["runtime.connectionState"];
            var powerState = machineInfo.tag["runtime.powerState"];
            var storageCapacity = machineInfo.tag["summary.storage.committed"];
            var isTemplate = machineInfo.tag["config.template"];
            var fullName = machineInfo.tag["guest.guestFullName"];

            // State strings are parsed to the enums ignoring case, so text differing only in
            // letter case gives the same member. A null tag gives the enum's zero value.
            // Enum.Parse throws ArgumentException for text that names no member.
            var machine = new VirtualMachineInfo()
            {
                Text = text,
                HostName = hostName != null ? hostName.ToString() : null,
                Disks = diskList.ToArray(),
                MorefId = id != null ? id.ToString() : null,
                ConnectionState = connectionState != null ? (VirtualMachineConnectionState)Enum.Parse(typeof(VirtualMachineConnectionState), connectionState.ToString(), true) : 0,
                PowerState = powerState != null ? (VirtualMachinePowerState)Enum.Parse(typeof(VirtualMachinePowerState), powerState.ToString(), true) : 0,
                StorageCapacity = default(long?),
                IsTemplate = default(bool?),
                GuestFullName = fullName != null ? fullName.ToString() : null
            };

            // Storage capacity and the template flag start as null and are set only when their tag
            // is non-null, by unboxing directly as long and bool. A boxed value of any other type
            // throws InvalidCastException.
            if (storageCapacity != null)
            {
                machine.StorageCapacity = (long)storageCapacity;
            }

            if (isTemplate != null)
            {
                machine.IsTemplate = (bool)isTemplate;
            }

            return machine;
        }

        /// <summary>
        /// Returns null when no vSphere navigator is available. Reading VsphereNavigator here is
        /// what initialises esxNavigator for the callers that wrap results.
        /// </summary>
        private IEsxInventoryTree GetVsphereInventoryTree(string sphereServer)
        {
            IEsxInventoryTree tree = null;

            if (this.VsphereNavigator != null)
            {
                tree = this.VsphereNavigator.GetInventoryTree(sphereServer);
            }
            return tree;
        }
    }
}
