/*
 * Result codes for a delete of files and folders, marked for data-contract serialization; Unknown
 * comes first, so it is the default zero value.
 */
namespace DorbeVex.Client.Library.Core.Delete
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum DeleteFilesAndFoldersResultCode
    {
        [EnumMember] Unknown,
        [EnumMember] Success,
        [EnumMember] Aborted,
        [EnumMember] FatalError
    }
}
