using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// An interrupted Exchange backup left a pending folder but no files waiting to upload, so it
    /// cannot be resumed; the performer starts a full backup instead.
    /// </summary>
    [Serializable]
    public class MSExchangeBackupInconsistentException : Exception
    {
        public MSExchangeBackupInconsistentException()
            : base("The interrupted Exchange backup has no files left to upload.")
        {
        }
    }
}
