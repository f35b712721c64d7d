using VALSAFEN.Client.Core.Engines.Domain;
using System;

using VALSAFEN.SharedEverywhere;

using DorbeVex.Client.Library.Repositories;

namespace DorbeVex.Client.Library.Core.ServerBackup.FilesBackup
{
    /// <summary>
    /// File fingerprint assignment procedure.
    /// Creates a hash over the file to distinguish the file.
    /// </summary>
    public class FingerprintResolver : IFingerprintResolver
    {
		private readonly IHashCalculator hashCalculator;
		private readonly IFingerprintReader fingerprintReader;

		/// <summary>
		/// Initializes a new instance of <see cref="FingerprintResolver"/>.
		/// </summary>
        public FingerprintResolver(IHashCalculator hashCalculator, IFingerprintReader reader)
		{
            if (hashCalculator == null) throw new ArgumentNullException("hashCalculator");
		    if (reader == null) throw new ArgumentNullException("reader");
			this.hashCalculator = hashCalculator;
			this.fingerprintReader = reader;
		}

		/// <summary>
		/// Resolves the hash for a given file fingerprint.
		/// </summary>
		/// <param name="unit">The file for which to calculate the hash.</param>
		/// <returns>The fingerprint of the file.</returns>
        public Fingerprint Resolve(DataUnit unit)
		{
            if (unit == null) throw new ArgumentNullException("unit");
            // With no stored fingerprint the result is null, and the file is not hashed at all.
            Fingerprint oldFingerprint = fingerprintReader.Read(unit.ProtectPath());
            if (oldFingerprint == null) return null;

            var unitDateModifyUtc = unit.ModificationTimeUtc();
            // An unchanged modification time is trusted, so the file is not read or hashed.
            if (oldFingerprint.ModifyDateUtc == unitDateModifyUtc)
            {
                return oldFingerprint;
            }

            string unitHash;
            using (var fileContent = unit.OpenRead())
            {
                unitHash = HashHelper.ByteArrayToHex(hashCalculator.ComputeHash(fileContent));
            }
            // The original backup date is carried over, so that a touched but identical file keeps
            // its history.
            var newFingerprint = new Fingerprint(unitDateModifyUtc, unit.Size, unitHash, oldFingerprint.backupDateUtc);
            if (newFingerprint.sha256Hash == oldFingerprint.sha256Hash)
            {
                return newFingerprint;
            }
            // The refreshed flag marks only content that really changed. A new timestamp with the
            // same hash leaves it false.
            newFingerprint.refreshed = true;
            return newFingerprint;
        }
    }
}
