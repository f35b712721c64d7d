/*
 * One scanned folder path with the names of files found there; the debugger shows the path and
 * file count.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs
{
    [DebuggerDisplay("{FolderPath} [x{FileNames.Length}]")]
    [DataContract]
    public class NtfsFolderContract
    {
        [DataMember] public string FolderPath { get; set; }
        [DataMember] public string[] FileNames { get; set; }
    }
}
