/*
 * Declares the WCF data contracts and two service interfaces for booting backed-up systems as
 * virtual machines and managing them. Every request type carries a BootableVm, or a list of them,
 * which names the system and its BackupMetadataServer. The enqueue operations and SendCommandToVm
 * return nothing, so a caller sees the outcome only by calling GetVms later and reading each
 * Status. A second interface serves VM screenshots as a stream over an HTTP GET template.
 */
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService;
using VALSAFEN.Contracts.Shared;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace VALSAFEN.Contracts.BackupServer.CloudBootService
{
    /// <summary>
    /// The key sent with every request: system ID, user name, system name and the metadata server
    /// that holds it.
    /// </summary>
    [DataContract]
    public class BootableVm
    {
        [DataMember]
        public int DisasterRecoverySystemID { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public BackupMetadataServer DbServer { get; set; }
    }

    [DataContract]
    public class BootableVmInfo
    {
        /// <summary>
        /// Returns the requested BootableVm inside each result, so a caller can match entries in
        /// GetVmsResult back to GetVmsRequest.Vms without relying on list order.
        /// </summary>
        [DataMember]
        public BootableVm BootableVm { get; set; }

        [DataMember]
        public int CloudBootImageID { get; set; }

        /// <summary>
        /// Nullable, so a result can describe a system that has no VM identifier.
        /// </summary>
        [DataMember]
        public Guid? VmID { get; set; }

        [DataMember]
        public CloudBootVmStatus Status { get; set; }

        [DataMember]
        public string RemoteAddress { get; set; }

        [DataMember]
        public string VncInBrowserUrl { get; set; }

        [DataMember]
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Unsigned here and in KvmVmInfoDto.ram_bytes, but signed in KvmCreateVmDto.ram_bytes, so
        /// copying between them needs a cast.
        /// </summary>
        [DataMember]
        public ulong RamBytes { get; set; }

        [DataMember]
        public int CpuCount { get; set; }

        [DataMember]
        public DateTime? BootedSnapshot { get; set; }

        [DataMember]
        public DateTime? LatestSnapshot { get; set; }

        [DataMember]
        public long DoneSize { get; set; }

        [DataMember]
        public long TotalSize { get; set; }

        [DataMember]
        public string RdpAddress { get; set; }

        [DataMember]
        public bool? IsUefi { get; set; }

        [DataMember]
        public Version OsVersion { get; set; }

        [DataMember]
        public bool IsWorkstation { get; set; }
    }

    [DataContract]
    public class BootConfig {
        /// <summary>
        /// Nullable, so a boot request can leave the snapshot time unset.
        /// </summary>
        [DataMember]
        public DateTime? SnapshotForBoot { get; set; }
    }

    [DataContract]
    public class GetVmVersionsRequest {
        [DataMember]
        public BootableVm Vm { get; set; }
    }

    [DataContract]
    public class EnqueueVmForBootRequest {
        [DataMember]
        public BootableVm Vm { get; set; }

        [DataMember]
        public BootConfig BootConfig { get; set; }
    }

    [DataContract]
    public class BootVmResult {
        [DataMember]
        public CloudBootVmStatus NewStatus { get; set; }
    }

    [DataContract]
    public class GetVmsRequest
    {
        [DataMember]
        public List<BootableVm> Vms { get; set; }
    }

    [DataContract]
    public class EnqueueVmForCancelFailBackRequest
    {
        [DataMember]
        public BootableVm Vm { get; set; }
    }

    [DataContract]
    public class EnqueueVmForFailBackRequest
    {
        [DataMember]
        public BootableVm Vm { get; set; }
    }

    [DataContract]
    public class GetVmVersionsResult
    {
        /// <summary>
        /// Holds DateTime values, the same type as BootConfig.SnapshotForBoot.
        /// </summary>
        [DataMember]
        public List<DateTime> Sessions { get; set; }
    }

    [DataContract]
    public class GetVmsResult {
        [DataMember]
        public List<BootableVmInfo> VmsInfo { get; set; }
    }

    [DataContract]
    public class SendCommandToVmRequest {
        [DataMember]
        public BootableVm Vm { get; set; }

        [DataMember]
        public VmCommand VmCommand { get; set; }
    }

    /// <summary>
    /// Values are implicit (PowerOn 0 through Commit 5), and EnumMember serializes members by name,
    /// so renaming a member breaks both sides of the wire.
    /// </summary>
    [DataContract]
    public enum VmCommand
    {
        [EnumMember]
        PowerOn,
        [EnumMember]
        PowerOff,
        [EnumMember]
        Reboot,
        [EnumMember]
        Reset,
        [EnumMember]
        PoolPlug,
        [EnumMember]
        Commit
    }

    [DataContract]
    public class ReBootVmResult {
        [DataMember]
        public CloudBootVmStatus NewStatus { get; set; }
    }

    [DataContract]
    public class EnqueueVmForRemovalRequest
    {
        [DataMember]
        public BootableVm Vm { get; set; }
    }

    [DataContract]
    public class RemoveVmResult {
        [DataMember]
        public CloudBootVmStatus NewStatus { get; set; }
    }

    /// <summary>
    /// Unknown is 0, the default, so a result whose status was never set reads as Unknown. The
    /// implicit members run Archived 1 to NotFoundOnKvmSite 5, and the rest are explicit (10, 11,
    /// 20 to 24). Inserting a member among the implicit ones shifts their numbers.
    /// </summary>
    [DataContract]
    public enum CloudBootVmStatus {
        [EnumMember]
        Unknown,
        [EnumMember]
        Archived,
        [EnumMember]
        Unzipping,
        [EnumMember]
        Unzipped,
        [EnumMember]
        Booting,
        [EnumMember]
        NotFoundOnKvmSite,
        [EnumMember]
        Started = 10,
        [EnumMember]
        Stopped = 11,
        [EnumMember]
        NotFound = 20,
        [EnumMember]
        CannotBoot = 21,
        [EnumMember]
        Deleting = 22,
        [EnumMember]
        Zipping = 23,
        [EnumMember]
        CancelZipping = 24
    }

    [ServiceContract, EndpointIdentifierAttribute("FMS_CloudBootService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface ICloudBootService {
        /// <summary>
        /// Returns void. The request only queues the boot, and progress shows up later in GetVms.
        /// </summary>
        [OperationContract]
        void EnqueueVmForBoot(EnqueueVmForBootRequest enqueueVmForBootConfig);

        /// <summary>
        /// Answers a whole list of systems in one call and returns one BootableVmInfo per entry
        /// found.
        /// </summary>
        [OperationContract]
        GetVmsResult GetVms(GetVmsRequest request);

        [OperationContract]
        GetVmVersionsResult GetVmVersions(GetVmVersionsRequest request);

        [OperationContract]
        void EnqueueVmForRemoval(EnqueueVmForRemovalRequest forRemovalRequest);

        [OperationContract]
        void SendCommandToVm(SendCommandToVmRequest request);

        [OperationContract]
        void EnqueueVmForFailBack(EnqueueVmForFailBackRequest request);

        [OperationContract]
        void EnqueueVmForCancelFailBack(EnqueueVmForCancelFailBackRequest request);
    }

    [ServiceContract, EndpointIdentifierAttribute("FMS_VmDownloadService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IVmDownloadService {

        /// <summary>
        /// UriTemplate binds query values to parameters by name, not by position: scale-width maps
        /// to width and scale-height to height. Every value arrives as a string, so the
        /// implementation parses them.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "Screeshot?vmid={vmid}&time={time}&scale-width={width}&scale-height={height}")]
        System.IO.Stream Screeshot(string vmid, string width, string height, string time);
    }
}
