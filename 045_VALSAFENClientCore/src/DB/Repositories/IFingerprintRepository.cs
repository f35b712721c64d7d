/*
 * Declares a fingerprint store that offers a reader, a writer and a bulk write of Fingerprint
 * values.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

// ReSharper disable once CheckNamespace
namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IFingerprintRepository
    {
        IFingerprintReader OpenReader();
        IFingerprintWriter OpenWriter();
        void Write(IEnumerable<Fingerprint> fingerprints);
    }
}
