using System;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface IFingerprint : IProtectRecordBase
    {
        /// <summary>
        /// A null Owner is allowed.
        /// </summary>
        DateTimeOffset ModifyDateOffset { get; }
        //fingerprint can have no owner
        DataUnit Owner { get; }

        /// <summary>
        /// True if not recorded to database yet.
        /// </summary>
        bool? IsNew { get; }
    }
}
