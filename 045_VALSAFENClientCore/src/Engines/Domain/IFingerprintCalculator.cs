using System;
using System.IO;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface IFingerprintCalculator
    {
        /// <summary>
        /// Moment-2013.07.26: it's design issue where to calculate a file's total parts amount according to "chunk size" concept.
        /// The concept should be considered as one of the future improvements.
        /// </summary>
        /// <param name="unit">File to calculate info about or parts of.</param>
        Fingerprint Compute(DataUnit unit);

        /// <summary>
        /// The hash the fingerprints are computed with, for a reader that hashes a file part by part.
        /// </summary>
        IHashCalculator Hasher { get; }

        /// <summary>
        /// The fingerprint of a file whose hash the caller computed.
        /// </summary>
        Fingerprint Create(DataUnit unit, long fileSize, byte[] hash, DateTime modifyDateUtc);
    }
}
