using System;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// The fields every protect record and fingerprint share; the path and the backup time come
    /// from the subclass.
    /// </summary>
    public abstract class ProtectRecordBase : IProtectRecordBase
    {
        protected ProtectRecordBase(DateTime modifyDateUtc, string hash, long fileSize)
        {
            ModifyDateUtc = modifyDateUtc;
            Hash = hash;
            FileSize = fileSize;
        }

        public abstract string Path { get; }

        public long FileSize { get; }

        public DateTime ModifyDateUtc { get; }

        public DateTimeOffset ModifyDateOffset => new DateTimeOffset(DateTime.SpecifyKind(ModifyDateUtc, DateTimeKind.Utc));

        public abstract DateTime BackupDateUtc { get; }

        public string Hash { get; }

        public override string ToString()
        {
            return $"FileSize: {FileSize}, ModifyDateUtc: {ModifyDateUtc}, Hash: {Hash}";
        }
    }
}
