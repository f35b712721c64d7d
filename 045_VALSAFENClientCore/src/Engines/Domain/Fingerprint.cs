/*
 * Records a DataUnit's hash, size and modification time as a protect record, taking its path and
 * new-item flag from the owning unit.
 */
using System;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public class Fingerprint : ProtectRecordBase, IFingerprint
    {
        /// <summary>
        /// Defaults to the moment of construction; the five-argument constructor overwrites it with
        /// a given backup time.
        /// </summary>
        public override DateTime BackupDateUtc { get; } = DateTime.UtcNow;

        public Fingerprint(DataUnit owner, long fileSize, string hash, DateTime modifyDateUtc) : base(modifyDateUtc,
        hash,
        fileSize)
        {
            Guard.AgainstNull(owner, nameof(owner));
            Owner = owner;
        }

        public Fingerprint(DataUnit owner, long fileSize, string hash, DateTime modifyDateUtc, DateTime backupDateUtc)
            : this(owner, fileSize, hash, modifyDateUtc)
        {
            BackupDateUtc = backupDateUtc;
        }

        public DataUnit Owner { get; }

        /// <summary>
        /// Read from the owner on every access rather than stored here.
        /// </summary>
        public override string Path => Owner.GetMappedPathOrProtectedPath();

        public bool? IsNew => Owner.IsNew;

        public override string ToString()
        {
            return
                $"{base.ToString()}, Owner: {Owner}, BackupDateUtc: {BackupDateUtc}, Path: {Path}, IsNew: {IsNew}";
        }
    }
}
