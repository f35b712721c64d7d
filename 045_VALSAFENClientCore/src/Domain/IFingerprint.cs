using System;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// A protect record with the timestamp and owning unit used for change detection.
    /// </summary>
    public interface IFingerprint : IProtectRecordBase
    {
        DateTimeOffset ModifyDateOffset { get; }
        DataUnit Owner { get; }
        /// <summary>
        /// Null means it is not known whether the file is new.
        /// </summary>
        bool? IsNew { get; }
    }
}
