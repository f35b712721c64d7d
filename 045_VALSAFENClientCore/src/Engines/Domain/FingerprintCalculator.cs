/*
 * Builds Fingerprint objects for data units, either from a hash that is already known or by
 * streaming the unit's content through the injected hash calculator. It logs each step only when
 * the fingerprint logging setting is on.
 */
using System;
using System.IO;
using VALSAFEN.Client.Core.Helpers;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public class FingerprintCalculator : Logged, IFingerprintCalculator
    {
        private readonly IHashCalculator _hasher;

        public FingerprintCalculator(IHashCalculator hasher)
        {
            _hasher = Guard.AgainstNull(hasher, nameof(hasher));
        }

        public IHashCalculator Hasher => _hasher;

        public Fingerprint Create(DataUnit unit, long fileSize, byte[] hash, DateTime modifyDateUtc)
        {
            // The raw hash bytes are stored as hex text, the same form that Compute produces.
            return new Fingerprint(unit, fileSize, hash.ToHex(), modifyDateUtc);
        }

        public Fingerprint Compute(DataUnit unit)
        {
            Guard.AgainstNull(unit, nameof(unit));

            if (Context.I.LogManager.LogSettings.LogFingerprintCalculator)
            {
                Log.Debug("Computing [{0}]", unit.Path());
            }

            string hash;
            long fileSize;

            // Size is taken from the open stream's length before hashing, so both values describe
            // the same opened content. The stream is disposed before the modification time is
            // read.
            using (Stream stream = unit.OpenRead())
            {
                fileSize = stream.Length;
                hash = _hasher.ComputeHash(stream).ToHex();
            }


            var modDateUtc = unit.ModificationTimeUtc();

            Fingerprint tmp = new Fingerprint(unit, fileSize, hash, modDateUtc);
            if (Context.I.LogManager.LogSettings.LogFingerprintCalculator)
            {
                Log.Debug("hash=[{0}] modDateUtc=[{1:O}] size=[{2}] ",
                tmp.Hash, modDateUtc, tmp.FileSize);
            }
            return tmp;
        }
    }
}
