/*
 * Records a file's size, hash and modify time against an owning DataUnit, with path and newness
 * read live from that owner. The base class stores modify time, hash and size, and the owner is
 * checked for null before it is kept. The backup time is the UTC time at construction, unless the
 * five-argument constructor supplies one.
 */
namespace VALSAFEN.Client.Core.Domain
{
    using System;
    using global::VALSAFEN.Client.Core.DB.Repositories.Protect.Items;

    /// <inheritdoc cref="VALSAFEN.Client.Core.Domain.IFingerprint" />
    public class Fingerprint : ProtectRecordBase, IFingerprint
    {
        /// <inheritdoc cref="Fingerprint"/>
        public Fingerprint(
            DataUnit owner,
            long fileSize,
            string hash,
            DateTime modifyDateUtc) :
            base(modifyDateUtc, hash, fileSize)
        {
            // The owner is required because Path, IsNew and ToString all read through it.
            Guard.AgainstNull(owner, nameof(owner));
            this.Owner = owner;
        }

        /// <inheritdoc cref="Fingerprint"/>
        public Fingerprint(
            DataUnit owner,
            long fileSize,
            string hash,
            DateTime modifyDateUtc,
            DateTime backupDateUtc) :
            this(owner, fileSize, hash, modifyDateUtc)
        {
            // This replaces the UtcNow default, since the property initializer has already run by
            // this point.
            this.BackupDateUtc = backupDateUtc;
        }

        /// <inheritdoc cref="IFingerprint.Owner" />
        public DataUnit Owner { get; }

        /// <inheritdoc />
        public override string Path => this.Owner.GetMappedPathOrProtectedPath();

        /// <inheritdoc cref="IFingerprint.IsNew" />
        public bool? IsNew => this.Owner.IsNew;

        /// <inheritdoc cref="IFingerprint.BackupDateUtc" />
        public override DateTime BackupDateUtc { get; } = DateTime.UtcNow;

        /// <inheritdoc />
        public override string ToString()
        {
            // Path and IsNew are computed from Owner on each call, so this text shows the owner's
            // state at call time.
            return $"{base.ToString()}, Owner: {this.Owner}, BackupDateUtc: {this.BackupDateUtc}, Path: {this.Path}, IsNew: {this.IsNew}";
        }
    }
}
