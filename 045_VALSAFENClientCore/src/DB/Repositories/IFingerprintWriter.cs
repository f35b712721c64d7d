/*
 * A disposable writer that stores fingerprints as a read-only collection on each call.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IFingerprintWriter : IDisposable
    {
        void Write(IReadOnlyCollection<Fingerprint> fingerprints);
    }
}
