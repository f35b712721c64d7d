using System.ComponentModel;
using System;

namespace VALSAFEN.Client.Core.Engines.Domain
{

    /// <summary>
    /// Values are bits and may be combined; 16 is not used.
    /// </summary>
    [Flags]
    public enum BackupOption
    {
        None = 0,
        IsOnlineBackup = 1,
        IsFolder = 2,
        IsLiveProtect = 4,
        IsImagestream = 8,
        IsReupload = 32,
        /// <summary>
        /// Description texts are shown as display names for these options.
        /// </summary>
        [Description("Exchange")]
        IsMSExchange = 64,
        [Description("MS SQL")]
        IsMSSql = 128,
        IsBareMetal = 256,
        [Description("Backup Policy")]
        IsBackupPolicy = 512,
        // The options the online metadata cloud tests (066 MetaData.Cloud.cs): retention runs for
        // Auto without TimeBased, and Delete units are passed on without a fingerprint check.
        Auto = 1024,
        TimeBased = 2048,
        Delete = 4096,
    }
}
