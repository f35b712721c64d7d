/*
 * Two re-upload contracts: a base with an id and file name, and an extended form adding system,
 * status, created date and an optional protected date.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [DataContract(Name = "ReuploadFileInfo", Namespace = "filevault.example")]
    public class ReuploadFileInfo
    {
        [DataMember(IsRequired = true)]
        public Int64 Id { get; set; }

        [DataMember(IsRequired = true)]
        public string FileName { get; set; }
    }

    /// <summary>
    /// Derives from ReuploadFileInfo, so the serializer writes the base id and file name before
    /// these members. ProtectedDate is nullable while CreatedDate is not.
    /// </summary>
    [DataContract(Name = "ReuploadFileInfoEx", Namespace = "filevault.example")]
    public class ReuploadFileInfoEx : ReuploadFileInfo
    {
        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public ReuploadFileStatus Status { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public DateTime? ProtectedDate { get; set; }
    }
}
