using System.Runtime.Serialization;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Commands
{
    /// <summary>
    /// A backup command; a null option leaves the engine's default; the lists start empty.
    /// </summary>
    [DataContract]
    public class JalleroCommandBackup : JalleroCommandCommon
    {
        [DataMember] public bool? IsUseVss { get; set; }
        [DataMember] public bool? IsUseJalleroSnapshot { get; set; }
        [DataMember] public bool? IsFullBackup { get; set; }
        [DataMember] public bool? IsFileBackup { get; set; }
        [DataMember] public uint? ContainerBlockSize { get; set; }
        [DataMember] public ContainerTypes ContainerType { get; set; }
        [DataMember] public TroubleshootModes? TroubleshootMode { get; set; }
        [DataMember] public string[] Volumes { get; set; } = new string[0];
        [DataMember] public FileMask[] Includes { get; set; } = new FileMask[0];
        [DataMember] public FileMask[] Excludes { get; set; } = new FileMask[0];
        [DataMember] public bool? SmartIncrement { get; set; }
        [DataMember] public bool? LiveFs { get; set; }
        [DataMember] public string[] ExcludeVssWriters { get; set; } = new string[0];
        [DataMember] public string KeyId { get; set; }
    }
}
