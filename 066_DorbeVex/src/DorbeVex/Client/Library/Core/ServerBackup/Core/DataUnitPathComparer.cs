/*
 * Treats backup set files as equal when their paths match ignoring case, for use in hashed
 * collections.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.Backup;
using VALSAFEN.Client.Core.Engines.Backup;

namespace DorbeVex.Client.Library.Core.ServerBackup.Core
{
    internal class DataUnitPathComparer : IEqualityComparer<BackupsetFile>
    {
        public bool Equals(BackupsetFile x, BackupsetFile y)
        {
            return string.Equals(x.Path(), y.Path(), System.StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(BackupsetFile obj)
        {
            // Hashes with the same case-insensitive comparer, so files that Equals treats as equal
            // always share a hash.
            return System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Path());
        }
    }
}
