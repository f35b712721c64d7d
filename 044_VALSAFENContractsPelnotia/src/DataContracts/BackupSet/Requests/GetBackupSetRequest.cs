/*
 * Uses the same four required members as DeleteBackupSetRequest to identify the caller and the
 * system whose backup set GetBackupSetResult returns; InstallationId is a Guid and cannot be null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Requests
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class GetBackupSetRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public string PasswordEnc { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }
    }
}
