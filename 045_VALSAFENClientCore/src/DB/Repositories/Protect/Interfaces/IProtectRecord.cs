/*
 * Adds a compressed size and four nullable dates to the base protect record. Only the dates are
 * settable, so callers can stamp them after the record exists.
 */
using System;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces
{
    public interface IProtectRecord : IProtectRecordBase
    {
        long CompressedFileSize { get; }

        DateTime? DeleteDate { get; set; }

        DateTime? NotificationDeletedSentOn { get; set; }

        DateTime? NotificationMoveToCloudSentOn { get; set; }

        DateTime? NotificationUnchangedSentOn { get; set; }
    }
}
