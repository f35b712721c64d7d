/*
 * A read-only view of a protected file: its path, size, hash, and its modify and backup times in
 * UTC.
 */
using System;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces
{
    public interface IProtectRecordBase
    {
        string Path { get; }

        long FileSize { get; }

        DateTime ModifyDateUtc { get; }

        DateTime BackupDateUtc { get; }

        string Hash { get; }
    }
}
