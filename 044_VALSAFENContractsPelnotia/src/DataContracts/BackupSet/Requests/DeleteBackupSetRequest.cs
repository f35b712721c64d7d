/*
 * Identifies the caller and the system whose backup set is deleted; all four members are required,
 * so a message missing any of them fails to deserialize.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Requests
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class DeleteBackupSetRequest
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
