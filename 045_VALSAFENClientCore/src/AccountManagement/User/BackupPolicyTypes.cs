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
        New = 0x02
    }
}
