/*
 * Shared enumerations for the event contracts, plus a holder for a page of monitor events. Each
 * enum is marked DataContract, and its wire names are the members marked EnumMember. AccountType,
 * EventBackupType, EventType and EventIndicator type the members of Event, OutgoingEvent,
 * EventFilter and RemoveMonitorEventFilter. HistoryEventType and BootVerificationState number the
 * backup-check outcomes alike, and MonitorEvents wraps a list of MonitorEvent with a total count.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    #region Enums
    /// <summary>
    /// Numbering is implicit, so ApplicationUser is 1, SoapUser 2, IcabEmail 3 and Administrator 4.
    /// An AccountType member left out of a message reads as BackupAccount, 0.
    /// </summary>
    [DataContract]
    public enum AccountType
    {
        [EnumMember]
        BackupAccount = 0,
        [EnumMember]
        ApplicationUser,
        [EnumMember]
        SoapUser,
        [EnumMember]
        IcabEmail,

        // Members the client uses that have no name above; the server's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        Administrator
    }

    /// <summary>
    /// Values run on from Online = 0 without gaps, so IcabGTeamDrive is 21 and Backup through
    /// Vmware take 22 to 28. Inserting a member before the end shifts every later number wherever
    /// the integer value is stored or cast.
    /// </summary>
    [DataContract]
    public enum EventBackupType
    {
        [EnumMember]
        Online = 0,
        [EnumMember]
        ImageStream,
        [EnumMember]
        Exchange,
        [EnumMember]
        LiveProtect,
        [EnumMember]
        MSSQL,
        [EnumMember]
        MidaBexBackup,
        [EnumMember]
        GeneralNotification,
        [EnumMember]
        ApplianceHyperVBackup,
        [EnumMember]
        ApplianceVmWareBackup,
        [EnumMember]
        ApplianceFileFolderBackup,
        [EnumMember]
        ApplianceExchangeBackup,
        [EnumMember]
        ApplianceSQLBackup,
        [EnumMember]
        ApplianceDRBackup,
        [EnumMember]
        IcabMsOffice,
        [EnumMember]
        IcabSharepoint,
        [EnumMember]
        IcabOneDrive,
        [EnumMember]
        IcabGoogleApps,
        [EnumMember]
        IcabMsOfficeGroups,
        [EnumMember]
        IcabSalesforce,
        [EnumMember]
        IcabBox,
        [EnumMember]
        IcabDropBox,
        [EnumMember]
        IcabGTeamDrive,

        // Members the client uses that have no name above; the server's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        Backup,
        [EnumMember]
        AfterBackup,
        [EnumMember]
        BareMetal,
        [EnumMember]
        Database,
        [EnumMember]
        LotusNotes,
        [EnumMember]
        Outlook,
        [EnumMember]
        Vmware,

        // The client's names for members above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] MsSql = MSSQL
    }

    [DataContract]
    public enum EventFieldType
    {
        [EnumMember]
        AccountName = 0,
        [EnumMember]
        ApplianceName = 1,
        [EnumMember]
        SystemName = 2,
        [EnumMember]
        BackupType = 3
    }

    /// <summary>
    /// The severities rise in numeric order, so Error (2) compares greater than Warning (1) and Ok
    /// (0). Ok is also what an unset field holds.
    /// </summary>
    [DataContract]
    public enum EventIndicator
    {
        [EnumMember]
        Ok = 0,
        [EnumMember]
        Warning = 1,
        [EnumMember]
        Error = 2
    }

    /// <summary>
    /// From value 4 on, this numbering differs from HistoryEventType: EventType.BackupFailed is 4,
    /// and a cast to HistoryEventType gives NoProgressEvent1. The aliases are equal values, so
    /// EventType.Ping == EventType.BackupProgress is true.
    /// </summary>
    [DataContract]
    public enum EventType
    {
        [EnumMember]
        BackupStarted = 0,
        [EnumMember]
        BackupCompleted = 1,
        [EnumMember]
        BackupProgress = 2,
        [EnumMember]
        BackupCancelled = 3,
        [EnumMember]
        BackupFailed = 4,
        [EnumMember]
        BackupConfigured = 5,
        [EnumMember]
        ReplicationCompleted = 6,
        [EnumMember]
        ReplicationCancelled = 7,
        [EnumMember]
        ReplicationFailed = 8,
        [EnumMember]
        BackupCheckCompleted = 9,
        [EnumMember]
        BackupCheckCancelled = 10,
        [EnumMember]
        BackupCheckFailed = 11,
        [EnumMember]
        BackupCheckExecuted = 12,

        // Names the client sends these events by (not on the wire: each value travels under its
        // first name). A ping while a backup runs is its progress event.
        [XmlIgnore]
        BackupStart = BackupStarted,
        [XmlIgnore]
        BackupSuccess = BackupCompleted,
        [XmlIgnore]
        BackupFinished = BackupCompleted,
        [XmlIgnore]
        BackupFailure = BackupFailed,
        [XmlIgnore]
        BackupCancel = BackupCancelled,
        [XmlIgnore]
        BackupAborted = BackupCancelled,
        [XmlIgnore]
        Ping = BackupProgress
    }

    [DataContract]
    public enum IncomingRecoveryEventType
    {
        [EnumMember]
        RecoveryCompleted = 0,
        [EnumMember]
        RecoveryFailed = 1
    }

    /// <summary>
    /// Used in MonitorEvent's Status property.
    /// </summary>
    [DataContract]
    public enum MonitorEventStatus
    {
        /// <summary>
        /// Uploading is 0, so a MonitorEvent whose Status was never set reads as Uploading.
        /// </summary>
        [EnumMember]
        Uploading = 0,

        [EnumMember]
        Canceled = 1,

        [EnumMember]
        Failed = 2,

        [EnumMember]
        Completed = 3,

        [EnumMember]
        Info = 4,

        [EnumMember]
        Configured = 5,
    }

    /// <summary>
    /// ThisRecord is 0, so a filter with no option set targets a single record.
    /// AllRecordsFromDevice is 3, and Entity follows as 4.
    /// </summary>
    [DataContract]
    public enum RemoveMonitorEventFilterOption
    {
        [EnumMember]
        ThisRecord = 0,
        [EnumMember]
        AllRecordsFromUser,
        [EnumMember]
        AllRecordsFromUserWithThisBackupType,
        [EnumMember]
        AllRecordsFromDevice,

        // Members the client uses that have no name above; the server's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        Entity
    }

    /// <summary>
    /// The backup-check values 19 to 22 equal HistoryEventType's members of the same names, so a
    /// cast between the two keeps the name. BackupCheckUndefined, -1, has no HistoryEventType
    /// counterpart.
    /// </summary>
    [DataContract]
    public enum BootVerificationState
    {
        [EnumMember]
        BackupCheckCompleted = 19,
        [EnumMember]
        BackupCheckCancelled = 20,
        [EnumMember]
        BackupCheckFailed = 21,
        [EnumMember]
        BackupCheckExecuted = 22,
        [EnumMember]
        BackupCheckUndefined = -1
    }

    /// <summary>
    /// These are bit flags meant to be combined: CanceledAccounts | NonMonitoredAccounts is 3, and
    /// HasFlag tests each bit, while None, 0, selects neither. PurgeEventsRequest holds the scope
    /// as nullable, so null stays distinct from None.
    /// </summary>
    [Flags]
    [DataContract]
    public enum PurgeEventsScope
    {
        [EnumMember]
        None = 0x0,
        [EnumMember]
        CanceledAccounts = 0x1,
        [EnumMember]
        NonMonitoredAccounts = 0x2,
    }

    /// <summary>
    /// The numbers are explicit and run from 0 to 22 without gaps. Only the first four match
    /// EventType; for example, ReplicationCompleted is 16 here but 6 in EventType.
    /// </summary>
    [DataContract]
    public enum HistoryEventType
    {
        [EnumMember]
        BackupStarted = 0,
        [EnumMember]
        BackupCompleted = 1,
        [EnumMember]
        BackupProgress = 2,
        [EnumMember]
        BackupCancelled = 3,
        [EnumMember]
        NoProgressEvent1 = 4,
        [EnumMember]
        NoProgressEvent2 = 5,
        [EnumMember]
        NoBackupEvent1 = 6,
        [EnumMember]
        NoBackupEvent2 = 7,
        [EnumMember]
        BackupFailed = 8,
        [EnumMember]
        NotAvaliable = 9,
        [EnumMember]
        BackupConfigured = 10,
        [EnumMember]
        AbnormalBackupScope = 11,
        [EnumMember]
        OverQuotaWarning = 12,
        [EnumMember]
        OverQuotaError = 13,
        [EnumMember]
        OverQuotaFixed = 14,
        [EnumMember]
        TooLongBackup = 15,
        [EnumMember]
        ReplicationCompleted = 16,
        [EnumMember]
        ReplicationCancelled = 17,
        [EnumMember]
        ReplicationFailed = 18,
        [EnumMember]
        BackupCheckCompleted = 19,
        [EnumMember]
        BackupCheckCancelled = 20,
        [EnumMember]
        BackupCheckFailed = 21,
        [EnumMember]
        BackupCheckExecuted = 22
    }
    #endregion

    /// <summary>
    /// TotalRecords is carried apart from the list, so it need not equal MonitorEventsData.Count.
    /// </summary>
    [DataContract]
    public class MonitorEvents
    {
        [DataMember]
        public List<MonitorEvent> MonitorEventsData { get; set; }

        [DataMember]
        public int TotalRecords { get; set; }
    }
}
