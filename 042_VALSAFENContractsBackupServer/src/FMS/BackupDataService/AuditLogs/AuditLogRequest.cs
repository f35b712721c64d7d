/*
 * Query for audit entries, authenticated through the inherited SecureRequest fields. It names a
 * metadata server, a set of user names and a date window, and asks for one page of results,
 * optionally with a total count.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs
{
    [DataContract(Name = "AuditLogRequest", Namespace = "filevault.example")]
    public class AuditLogRequest : SecureRequest
    {
        #region Properties

        [DataMember]
        public BackupMetadataServer BackupMetadataServer { get; set; }

        [DataMember]
        public string[] Usernames { get; set; }

        /// <summary>
        /// DateFrom and DateTo are optional non-nullable DateTimes, so an omitted bound arrives as
        /// DateTime.MinValue, not null.
        /// </summary>
        [DataMember]
        public DateTime DateFrom { get; set; }

        [DataMember]
        public DateTime DateTo { get; set; }

        [DataMember]
        public int Page { get; set; }

        [DataMember]
        public int OnPage { get; set; }

        [DataMember]
        public bool WithTotalCount { get; set; }

        #endregion
    }
}
