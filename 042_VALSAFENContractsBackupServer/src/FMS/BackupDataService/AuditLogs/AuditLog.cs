/*
 * One audit entry recording the user, the system, the file path and name, the time, two client
 * addresses and the action taken.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs
{
    /// <summary>
    /// No member sets Order, so the data contract serializer writes these members alphabetically
    /// rather than in declared order.
    /// </summary>
    [DataContract(Name = "AuditLog", Namespace = "filevault.example")]
    public class AuditLog
    {
        #region Properties

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public string ClientFilePath { get; set; }

        [DataMember]
        public string ClientFileName { get; set; }

        /// <summary>
        /// Non-nullable, so an absent date arrives as DateTime.MinValue. The contract itself does
        /// not enforce a UTC kind.
        /// </summary>
        [DataMember]
        public DateTime DateUtc { get; set; }

        [DataMember]
        public string DetectedClientIp { get; set; }

        [DataMember]
        public string ProvidedClientIp { get; set; }

        [DataMember]
        public AuditLogAction Action { get; set; }

        #endregion
    }
}
