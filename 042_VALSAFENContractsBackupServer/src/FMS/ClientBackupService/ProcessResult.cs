/*
 * Reply carrying a required MethodResult and the process id. BeginDeleteFoldersResult inherits
 * both members without adding any.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "ProcessResult", Namespace = "filevault.example")]
    public class ProcessResult
    {
        [DataMember(IsRequired = true)]
        public MethodResult MethodResult { get; set; }

        [DataMember(IsRequired = true)]
        public Guid ProcessGuid { get; set; }
    }
}
