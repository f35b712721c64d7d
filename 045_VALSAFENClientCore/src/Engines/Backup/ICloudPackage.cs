/*
 * One upload unit of data units. Upload takes an encryption key, a cancellation token and a pause
 * event. The package reports its size, a stuck flag, time lost to web failures and fingerprints to
 * re-upload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ICloudPackage
    {
        void Upload(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim uploadPauseEvent);
        long Size { get; }
        bool IsStuck { get; }
        TimeSpan WebFailsTime { get; }
        IEnumerable<DataUnit> Files { get; }
        IReadOnlyCollection<Fingerprint> ReuploadList { get; }
    }
}
