/*
 * Declares the data contracts for cleanup work: a folder path and file name pair for deleting one
 * file, the settings for creating cleanup jobs over several systems for one user, and a queue
 * entry that ties a system to a process Guid. All three use the same contract namespace, so client
 * and service must agree on it for members to bind.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.BackupServer.RDSS;
using System.Collections.Generic;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Namespace = "dorbevex.com")]
    public class DeleteFileByPathItem
    {
        [DataMember(IsRequired = true)]
        public string ClientFolderPath { get; set; }

        [DataMember(IsRequired = true)]
        public string ClientFileName { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public class CleanupJobsCreateParameters
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public List<string> Systems { get; set; }

        /// <summary>
        /// This is nullable and not required, so when the element is omitted it stays null instead
        /// of becoming zero.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? OlderThanDays { get; set; }

        [DataMember(IsRequired = false)]
        public List<string> FilesExtensions { get; set; }

        [DataMember(IsRequired = false)]
        public bool DeleteVersions { get; set; }
        
        [DataMember(IsRequired = false)]
        public bool IsBackupDate { get; set; }

        /// <summary>
        /// This stays null when the element is absent. The property name as spelled is also the
        /// wire element name, so renaming it breaks the contract.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? NumberOfVesrionsToKeep { get; set; }

        /// <summary>
        /// When this element is omitted, it takes the default value of the BackupType enum.
        /// </summary>
        [DataMember(IsRequired = false)]
        public BackupType CleanBackupType { get; set; }

        /// <summary>
        /// This is a plain int, so an omitted value arrives as 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int LeaveLastFullBackupsCount { get; set; }
    }

    [DataContract(Namespace = "dorbevex.com")]
    public class CleanupQueueItem
    {
        [DataMember(IsRequired = true)]
        public string System { get; set; }

        [DataMember(IsRequired = true)]
        public Guid ProcessGuid { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsInternalJob { get; set; }
    }
}
