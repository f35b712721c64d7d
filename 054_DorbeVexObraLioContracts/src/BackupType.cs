using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// Flags: each member is one distinct bit, so values can be combined, e.g. Online | Scheduled =
    /// 17. Members travel by name, so renaming one breaks deployed peers.
    /// </summary>
    [DataContract, Flags]
    public enum BackupType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Online = 1 << 0,
        [EnumMember]
        Exchange = 1 << 1,
        [Description("Advanced Folder")]
        [EnumMember]
        ImageStream = 1 << 2,
        [EnumMember]
        LiveProtect = 1 << 3,
        [EnumMember]
        Scheduled = 1 << 4,
        [EnumMember]
        Local = 1 << 5,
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
    }
}
