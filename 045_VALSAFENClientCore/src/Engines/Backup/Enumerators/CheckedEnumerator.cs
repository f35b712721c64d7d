using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.Enumerators
{
    /// <summary>
    /// Walks units and gathers the ones the user checked: a checked folder is taken whole (its
    /// children are not walked), a partly checked one is walked, an unchecked one is skipped.
    /// </summary>
    public class CheckedEnumerator : IDataUnitEnumerator
    {
        private readonly List<DataUnit> _checkedUnits = new List<DataUnit>();

        public DataUnit[] CheckedUnits => _checkedUnits.ToArray();

        public bool OnContainerUnit(DataUnit unit)
        {
            if (unit.IsChecked == true)
            {
                _checkedUnits.Add(unit);
                return false;
            }
            return unit.IsChecked == null;
        }

        public void OnTerminalUnit(DataUnit unit)
        {
            if (unit.IsChecked == true) { _checkedUnits.Add(unit); }
        }
    }
}
