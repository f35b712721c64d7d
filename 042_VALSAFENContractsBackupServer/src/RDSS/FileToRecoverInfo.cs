/*
 * Identifies one file to recover by system name, folder path, client file name and client protect
 * date. Every member is required, so a message missing any of them fails deserialization.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Namespace = "http://www.dorbevex.com/v2webservices/")]
    public class FileToRecoverInfo
    {
        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public string FolderPath { get; set; }

        [DataMember(IsRequired = true)]
        public string ClientFileName { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime ClientProtectDate { get; set; }
    }
}
