/*
 * A disposable writer for history records. It can also reset move-to-cloud notification dates for
 * a folder and returns an int count when it does.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces
{
    public interface IProtectRepositoryWriter: IDisposable
    {
        void Write(IReadOnlyCollection<IProtectRecord> historyRecords);

        int ResetMoveToCloudNotificationDate(string folder);
    }
}
