/*
 * Answers a direct upload URL request with a required status enum, an optional physical path, and
 * a list of UploadFileInfo entries. Each entry pairs a server file name with its upload URL. Only
 * Result is required, so the other members stay null when absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetDirectUploadUrlResult", Namespace = "http://tempuri.org/")]
    public class GetDirectUploadUrlResult
    {
        [DataMember(IsRequired = true)]
        public GetDirectUploadUrlResultEnum Result { get; set; }

        [DataMember]
        public string PhysicalPath { get; set; }

        [DataMember]
        public List<UploadFileInfo> Files { get; set; }
    }

    [DataContract(Name = "UploadFileInfo", Namespace = "http://tempuri.org/")]
    public class UploadFileInfo
    {
        [DataMember]
        public string ServerFileName { get; set; }

        [DataMember]
        public string UploadUrl { get; set; }
    }
}
