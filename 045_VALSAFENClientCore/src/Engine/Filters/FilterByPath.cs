/*
 * Passes an entry only when its Path equals one of the given paths, compared ordinally and
 * ignoring case. A null array gives an empty set that passes nothing.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engine.Filters
{
    internal class FilterByPath : Filter
    {
        private readonly HashSet<string> pathes;

        public FilterByPath(string[] pathes)
        {
            this.pathes = new HashSet<string>(pathes ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            return pathes.Contains(entry.Path);
        }
    }
}
