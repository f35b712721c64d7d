using System;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    /// <summary>
    /// The backup policy types.
    /// </summary>
    [Flags]
    public enum BackupPolicyTypes
    {
        /// <summary>
        /// The none.
        /// </summary>
        None = 0,

        /// <summary>
        /// The old.
        /// </summary>
        Old = 0x01,

        /// <summary>
        /// The new.
        /// </summary>
        New = 0x02,

        /// <summary>
        /// A file and folder policy (the older kind) stands for the account.
        /// </summary>
        File = Old,

        /// <summary>
        /// New (cold storage) policies stand for the account.
        /// </summary>
        ColdStorage = New,

        /// <summary>
        /// A policy chosen for the account (the older file and folder kind): the home page hides its
        /// remove-backupset menu.
        /// </summary>
        SelectedByUser = Old,

        /// <summary>
        /// The new policies carry the schedule and retention: the home page shows its reduced UI.
        /// </summary>
        UseBackupScheduleAndRetention = New
    }
}
