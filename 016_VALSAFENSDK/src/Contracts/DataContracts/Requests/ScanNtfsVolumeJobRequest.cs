/*
 * Starts a volume scan as a job, with required user and process name strings and optional volume
 * name and string lists of folders, extensions, inclusions and exclusions. It derives from
 * RunJobRequest, so it declares both required strings itself.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class ScanNtfsVolumeJobRequest : RunJobRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string WindowsUser { get; set; }
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string CallingProcessName { get; set; }


        [DataMember] public string[] FolderNamesToExclude { get; set; }
        [DataMember] public string[] FilterExtension { get; set; }
        [DataMember] public string[] Inclusions { get; set; }
        [DataMember] public string[] Exclusions { get; set; }
        [DataMember] public string VolumeName { get; set; }
    }
}
