/*
 * Computes a fingerprint for one data unit and returns it, or processes a batch of modified units.
 * For the batch case, a caller-supplied ConcurrentBag that allows concurrent adds is passed
 * alongside.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Core.Backup;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ICloudFingerprintCalculator
    {
        ExecutionThrottler NotifyThrottler { get; }

        void CalcFingerprint(IReadOnlyCollection<CloudFingerprintCalculator.ModifiedUnit> toHashRecalc,
            ConcurrentBag<Fingerprint> rewriteModifyTimeOnly);

        Fingerprint CalcFingerprint(DataUnit dataUnit);
    }
}
