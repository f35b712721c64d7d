/*
 * A disposable reader over stored fingerprints. Lookups for a single unit return either a
 * Fingerprint or retention-policy data, while bulk reads return sequences of
 * RetentionPolicyFingerprintData.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IFingerprintReader : IDisposable
    {
        RetentionPolicyFingerprintData ReadData(DataUnit unit);

        Fingerprint Read(DataUnit unit);
        
        /// <summary>
        /// An alternative to Read that takes the same DataUnit argument, chosen per call.
        /// </summary>
        Fingerprint ReadWithCache(DataUnit unit);
        
        IEnumerable<RetentionPolicyFingerprintData> ReadAll();

        IEnumerable<RetentionPolicyFingerprintData> ReadFilesOlderThan(int days);

        /// <summary>
        /// Both bounds are int day counts, and olderThan is passed first.
        /// </summary>
        IEnumerable<RetentionPolicyFingerprintData> ReadFilesBetween(int olderThan, int youngerThan);
    }
}
