/*
 * A job session carrying the folders a volume scan produced; the debugger view shows the job id
 * and folder count.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs
{
    [DebuggerDisplay("{JobId} [x{Folders.Length}")]
    [DataContract]
    public class ScanNtfsVolumeJobSessionContract : JobSessionContract
    {
        [DataMember] public NtfsFolderContract[] Folders { get; set; }
    }
}
