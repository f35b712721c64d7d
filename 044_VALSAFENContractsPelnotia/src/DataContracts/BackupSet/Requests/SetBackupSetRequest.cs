/*
 * Sends a complete BackupSet to be stored for the identified caller and system, together with the
 * same four identifying members the get and delete requests use.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Requests
{
    using System;
    using System.Runtime.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business;

    [DataContract(Namespace = "vendor.example")]
    public class SetBackupSetRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public string PasswordEnc { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public Guid InstallationId { get; set; }

        /// <summary>
        /// Required; the nested BackupSet's own required members are checked in turn during
        /// deserialization.
        /// </summary>
        [DataMember(IsRequired = true)]
        public BackupSet BackupSet { get; set; }
    }
}
