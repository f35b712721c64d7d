/*
 * Computes a fingerprint for one data unit and returns it, or works through a batch of modified
 * units and adds Fingerprint results to the ConcurrentBag the caller passes in.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.Client.Library.Core.Backup
{
    public interface ICloudFingerprintCalculator
    {
        ExecutionThrottler NotifyThrottler { get; }

        void CalcFingerprint(IReadOnlyCollection<CloudFingerprintCalculator.ModifiedUnit> toHashRecalc,
            ConcurrentBag<Fingerprint> rewriteModifyTimeOnly);

        Fingerprint CalcFingerprint(DataUnit dataUnit);
    }
}
