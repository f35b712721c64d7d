/*
 * Contract for a fingerprint store that opens readers or writers, writes data units, and reads
 * fingerprints back, either all of them or those for given units.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.Repositories
{
    public interface IFingerprintCatalog
    {
        IFingerprintReader OpenReader();

        IFingerprintWriter OpenWriter();

        void Write(IEnumerable<DataUnit> units);

        IEnumerable<Fingerprint> Read();
        IEnumerable<Fingerprint> Read(IEnumerable<DataUnit> units);
    }
}
