using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.Enumerators
{
    /// <summary>
    /// Walks units and gathers the files the filter lets through, with their count and total size;
    /// a container the filter refuses is not walked. A null filter takes everything.
    /// </summary>
    public class FilesEnumerator : IDataUnitEnumerator
    {
        private readonly Func<DataUnit, bool> _filter;

        public FilesEnumerator(Func<DataUnit, bool> filter)
        {
            _filter = filter;
        }

        public List<DataUnit> Files { get; } = new List<DataUnit>();

        public int Count => Files.Count;

        public long Size { get; private set; }

        public bool OnContainerUnit(DataUnit unit)
        {
            return _filter == null || _filter(unit);
        }

        public void OnTerminalUnit(DataUnit unit)
        {
            if (_filter != null && !_filter(unit)) { return; }

            Files.Add(unit);
            Size += unit.Size;
        }
    }
}
