using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect
{
    /// <summary>
    /// What a change of the backup set removes from the protect data: the paths the old set held
    /// that the new one no longer includes, and the paths inside them that the new set still
    /// includes and so must stay.
    /// </summary>
    public class ProtectRepositoryUpdate
    {
        public ProtectRepositoryUpdate(Fileset oldFileset, Fileset newFileset)
        {
            var oldFileset1 = oldFileset ?? new Fileset();
            var newFileset1 = newFileset ?? new Fileset();

            var toRemove = oldFileset1.GetInclusions()
                .Where(path => !newFileset1.Includes(path))
                .Concat(newFileset1.GetExclusions().Where(path => oldFileset1.Includes(path)))
                .Distinct()
                .ToList();
            ToRemove = toRemove;
            ToSkip = newFileset1.GetInclusions()
                .Where(path => toRemove.Any(removed => path.Length > removed.Length && path.StartsWith(removed, System.StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }

        public IReadOnlyCollection<string> ToRemove { get; }

        public IReadOnlyCollection<string> ToSkip { get; }
    }
}
