using System;
using System.ComponentModel;

namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Each value is its own bit, so options combine with | and are tested with HasFlag. None (0)
    /// means no option is set.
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
        /// The Description text is the display name, which differs from the member name.
        /// </summary>
        [Description("Exchange")] IsMSExchange = 64,
        [Description("MS SQL")] IsMSSql = 128,
        IsBareMetal = 256,
        [Description("Backup Policy")] IsBackupPolicy = 512,
    }
}
