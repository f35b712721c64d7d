/*
 * Flags enum of backup kinds, one bit each, so a request or callback can combine several kinds in
 * one value. The highest member uses bit 61. The alias members reuse existing values and carry
 * XmlIgnore. Description attributes supply display names, and MsSql and MsSql_forced share the
 * same text.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract, Flags]
    public enum BackupType : long
    {
        /// <summary>
        /// Because None is zero, HasAll(None) is true for every value and HasAny(None) is false for
        /// every value.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        Online = 1 << 0,
        [EnumMember]
        Exchange = 1 << 1,
        /// <summary>
        /// A display name taken from Description reads "Advanced Folder" rather than the member
        /// name.
        /// </summary>
        [Description("Advanced Folder")]
        [EnumMember]
        ImageStream = 1 << 2,
        [EnumMember]
        LiveProtect = 1 << 3,
        [EnumMember]
        Scheduled = 1 << 4,
        [EnumMember]
        Local = 1 << 5,
        /// <summary>
        /// Exchange_forced and MsSql_forced are bits of their own, apart from Exchange and MsSql,
        /// but FinalBackupType folds each one into its plain kind.
        /// </summary>
        [Description("Exchange")]
        [EnumMember]
        Exchange_forced = 1 << 6,
        [Description("Microsoft SQL")]
        [EnumMember]
        MsSql = 1 << 7,
        [Description("Microsoft SQL")]
        [EnumMember]
        MsSql_forced = 1 << 8,
        [Description("MidaBex Backup Job")]
        [EnumMember]
        MidaBexBackup = 1 << 9,
        [EnumMember]
        BareMetal = 1 << 10,
        [EnumMember]
        BackupPolicy = 1 << 11,

        // Kinds the client core uses that have no name above. Their numbers on the agent side are
        // not known; each takes the next free bit (so the enum is long).
        [EnumMember]
        ManualOnline = 1L << 12,
        [EnumMember]
        MSExchange2010 = 1L << 13,
        [EnumMember]
        MSExchange2013 = 1L << 14,
        [EnumMember]
        MSExchange2016 = 1L << 15,
        [EnumMember]
        MSExchange2019 = 1L << 16,
        [EnumMember]
        MSSql2008 = 1L << 17,
        [EnumMember]
        MSSql2012 = 1L << 18,
        [EnumMember]
        MSSql2014 = 1L << 19,
        [EnumMember]
        MSSql2016 = 1L << 20,
        [EnumMember]
        MSSql2017 = 1L << 21,
        [EnumMember]
        MSSql2019 = 1L << 22,
        [EnumMember]
        Default = 1L << 23,
        [EnumMember]
        Normal = 1L << 24,
        [EnumMember]
        SystemImage = 1L << 25,
        [EnumMember]
        Database = 1L << 26,
        [EnumMember]
        Restore = 1L << 27,
        [EnumMember]
        BlockBased = 1L << 28,
        [EnumMember]
        ChangesSinceBackup = 1L << 29,
        [EnumMember]
        VSSSqlBackup = 1L << 30,
        /// <summary>
        /// 1L &lt;&lt; 31 is 2147483648, one past int.MaxValue. An int shift here would give a
        /// negative number, so from this member on no value fits in an int.
        /// </summary>
        [EnumMember]
        VSSExchangeBackup = 1L << 31,
        [EnumMember]
        VSSAllSqlInSinglePass = 1L << 32,
        [EnumMember]
        IncrementalOnly = 1L << 33,
        [EnumMember]
        Incremental = 1L << 34,
        [EnumMember]
        ForImagestream = 1L << 35,
        [EnumMember]
        TNLogOnly = 1L << 36,
        [EnumMember]
        DiffOnly = 1L << 37,
        [EnumMember]
        OpenMsSql = 1L << 38,
        [EnumMember]
        Outlook = 1L << 39,
        [EnumMember]
        OutlookPowershell = 1L << 40,
        [EnumMember]
        HyperV = 1L << 41,
        [EnumMember]
        LotusNotes = 1L << 42,
        [EnumMember]
        VmWareWin = 1L << 43,
        [EnumMember]
        SystemState = 1L << 44,
        [EnumMember]
        Backup = 1L << 45,
        [EnumMember]
        CustomizedFileOfflineBackup = 1L << 46,
        [EnumMember]
        CreateAndUploadMigrationSnapshot = 1L << 47,

        // The client core's spellings of the kinds above (not on the wire: each value travels
        // under its first name).
        [System.Xml.Serialization.XmlIgnore]
        Imagestream = ImageStream,
        /// <summary>
        /// Each alias compares equal to its target, so Baremetal == BareMetal is true. ToString on
        /// such a value may return any of the names that share it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        Baremetal = BareMetal,
        [System.Xml.Serialization.XmlIgnore]
        MSSql = MsSql,
        [System.Xml.Serialization.XmlIgnore]
        OnlineBackup = Online,
        [System.Xml.Serialization.XmlIgnore]
        Policy = BackupPolicy,
        // The spellings of the home page (039) and the editions (057/058/059) for the kinds above.
        [System.Xml.Serialization.XmlIgnore]
        FileFolder = Online,
        [System.Xml.Serialization.XmlIgnore]
        AdvancedFolder = ImageStream,
        [System.Xml.Serialization.XmlIgnore]
        MsSqlServerBackup = MsSql,
        /// <summary>
        /// MSExchange and MsExchange differ only in case and both equal Exchange, so a
        /// case-insensitive Enum.Parse yields the same value for either.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        MSExchange = Exchange,
        [System.Xml.Serialization.XmlIgnore]
        MsExchange = Exchange,

        // The editions' offers with no kind above (057/058/059 AvailableBackupTypes).
        [EnumMember]
        Quick = 1L << 48,
        [EnumMember]
        Standard = 1L << 49,
        [EnumMember]
        Complete = 1L << 50,
        [EnumMember]
        Safety = 1L << 51,
        [EnumMember]
        Business = 1L << 52,
        [EnumMember]
        Critical = 1L << 53,
        [EnumMember]
        FileSystem = 1L << 54,
        [EnumMember]
        Office365 = 1L << 55,
        [EnumMember]
        MySql = 1L << 56,
        [EnumMember]
        Esxi = 1L << 57,
        [EnumMember]
        MsWss = 1L << 58,
        [EnumMember]
        Oracle = 1L << 59,
        [EnumMember]
        BusinessVaultBackup = 1L << 60,
        [EnumMember]
        AzureBlob = 1L << 61,
    }
}
