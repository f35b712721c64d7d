/*
 * One stored version of a file: file and delta identifiers, creation time and size in bytes.
 * GetRestoreFileVersionsResponse returns an array of these.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class FileVersionContract
    {
        [DataMember]
        public string FileId { get; set; }

        [DataMember]
        public string DeltaId { get; set; }

        [DataMember]
        public DateTime CreatedAt { get; set; }

        [DataMember]
        public long SizeBytes { get; set; }
    }
}
