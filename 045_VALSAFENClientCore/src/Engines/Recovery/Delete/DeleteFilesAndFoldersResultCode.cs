/*
 * Data-contract result code of a delete of files and folders; Unknown is zero, so an unset value
 * reads as Unknown.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    [DataContract] 
    public enum DeleteFilesAndFoldersResultCode
    {
        [EnumMember] Unknown, 
        [EnumMember] Success,
        [EnumMember] Aborted,
        [EnumMember] FatalError
    }
}
