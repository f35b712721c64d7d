/*
 * Contract for a batch of data units uploaded as one package, reporting its size, stall state,
 * time lost to web failures and fingerprints needing another upload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Secure;

namespace DorbeVex.ObraLio.Transfer {

    public interface ICloudPackage {
        void Upload(IEncKey encKey, CancellationToken forceCancel, ManualResetEventSlim uploadPauseEvent);
        long Size { get; }
        bool IsStuck { get; }
        TimeSpan WebFailsTime { get; }
        IEnumerable<DataUnit> Files { get; } 
        IReadOnlyCollection<Fingerprint> ReuploadList { get; }
    }
}
