/*
 * Contract for a migration diff source: a format and row header, the known files for each system,
 * and maxima.
 */
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    public interface IMigrationDiffSource
    {
        string Format { get; }
        string RowHeader { get; }
        IEnumerable<MigrationKnownFile> Enumerate(string systemName);
        MigrationSourceMaxima Maxima();
    }
}
