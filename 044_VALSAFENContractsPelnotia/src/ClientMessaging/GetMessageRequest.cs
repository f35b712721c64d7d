/*
 * Polling request for client messages: user name, password field and machine name, the client's
 * clock, and a map from int keys to DateTime values. It can also carry optional file counts and
 * sizes plus a last backup date.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ClientMessaging
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetMessageRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public string EncryptPassword { get; set; }

        [DataMember(IsRequired = true)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = true)]
        public DateTime ClientTime { get; set; }

        /// <summary>
        /// Neither required nor initialized here, so an absent map arrives as null and must be
        /// checked before enumerating.
        /// </summary>
        [DataMember]
        public IDictionary<int, DateTime> LastMessages { get; set; }

        /// <summary>
        /// All statistics are nullable, so a value never reported stays null and is distinguishable
        /// from a real zero.
        /// </summary>
        [DataMember]
        public long? ScannedFilesCount { get; set; }

        [DataMember]
        public long? ScannedFilesSize { get; set; }

        [DataMember]
        public long? BackupSetFilesCount { get; set; }

        [DataMember]
        public long? BackupSetFilesSize { get; set; }

        [DataMember]
        public long? ProtectedFilesCount { get; set; }

        [DataMember]
        public long? ProtectedFilesSize { get; set; }

        [DataMember]
        public DateTime? LastBackupDate { get; set; }
    }
}
