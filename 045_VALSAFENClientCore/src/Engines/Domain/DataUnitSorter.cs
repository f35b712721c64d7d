/*
 * Orders a list of DataUnit entries in place, always placing containers ahead of non-containers.
 * Each public method picks one of the stored three-argument comparers and passes it to a SortBy
 * overload. That overload wraps it in a List.Sort comparison which first separates containers from
 * the rest. The ascending flag is passed through to the comparer, which swaps its operands to
 * reverse the order.
 */
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public class DataUnitSorter
    {
        /// <summary>
        /// Each comparer reverses order by swapping its operands rather than negating the result,
        /// and text keys compare ordinally, ignoring case.
        /// </summary>
        readonly Func<DataUnit, DataUnit, bool, int> byExtension = (u1, u2, asc) => asc
            ? StringComparer.OrdinalIgnoreCase.Compare(u1.Extension, u2.Extension)
            : StringComparer.OrdinalIgnoreCase.Compare(u2.Extension, u1.Extension);

        readonly Func<DataUnit, DataUnit, bool, int> byDate = (u1, u2, asc) => asc
            ? u1.ModificationTime.CompareTo(u2.ModificationTime)
            : u2.ModificationTime.CompareTo(u1.ModificationTime);

        readonly Func<DataUnit, DataUnit, bool, int> bySize = (u1, u2, asc) => asc
            ? u1.Size.CompareTo(u2.Size)
            : u2.Size.CompareTo(u1.Size);

        readonly Func<DataUnit, DataUnit, bool, int> byName = (u1, u2, asc) => asc
            ? StringComparer.OrdinalIgnoreCase.Compare(u1.Name, u2.Name)
            : StringComparer.OrdinalIgnoreCase.Compare(u2.Name, u1.Name);

        readonly Func<DataUnit, DataUnit, bool, int> byPath = (u1, u2, asc) => asc
            ? StringComparer.OrdinalIgnoreCase.Compare(u1.Path(), u2.Path())
            : StringComparer.OrdinalIgnoreCase.Compare(u2.Path(), u1.Path());

        public void SortByPath(List<DataUnit> units, bool ascending)
        {
            SortBy(units, ascending, byPath);
        }

        public void SortByName(List<DataUnit> units, bool ascending)
        {
            if (units == null)
            {
                throw new ArgumentNullException(nameof(units));
            }

            // Here both groups sort by name in the requested direction, containers first, so
            // descending gives folders Z to A followed by files Z to A.
            units.Sort((u1, u2) => u1.IsContainer && !u2.IsContainer ? -1
                : !u1.IsContainer && u2.IsContainer ? 1 : ascending
                    ? StringComparer.OrdinalIgnoreCase.Compare(u1.Name, u2.Name)
                    : StringComparer.OrdinalIgnoreCase.Compare(u2.Name, u1.Name)
            );
        }

        public void SortByTime(List<DataUnit> units, bool ascending)
        {
            SortBy(units, ascending, byDate);
        }

        public void SortBySize(List<DataUnit> units, bool ascending)
        {
            SortBy(units, ascending, bySize, bySize);
        }

        public void SortByExtension(List<DataUnit> units, bool ascending)
        {
            SortBy(units, ascending, byExtension);
        }

        /// <summary>
        /// Only non-containers use func, while containers among themselves fall back to name order,
        /// ascending whatever the flag is. For example, SortByTime with ascending false puts
        /// folders b and A as A, b, then the files newest first.
        /// </summary>
        void SortBy(List<DataUnit> units, bool ascending, Func<DataUnit, DataUnit, bool, int> func)
        {
            if (units == null)
            {
                throw new ArgumentNullException(nameof(units));
            }

            units.Sort((u1, u2) => !u1.IsContainer && u2.IsContainer ? 1
                : u1.IsContainer && !u2.IsContainer ? -1 : !u1.IsContainer && !u2.IsContainer
                    ? func(u1, u2, ascending)
                    : StringComparer.OrdinalIgnoreCase.Compare(u1.Name, u2.Name)
            );
        }

        /// <summary>
        /// Unlike the single-comparer overload, containers here follow folderComparer in the
        /// requested direction; SortBySize passes bySize for both, so folders also sort by their
        /// Size.
        /// </summary>
        void SortBy(List<DataUnit> units, bool ascending,
                    Func<DataUnit, DataUnit, bool, int> fileComparer,
                    Func<DataUnit, DataUnit, bool, int> folderComparer)
        {
            if (units == null)
            {
                throw new ArgumentNullException(nameof(units));
            }

            units.Sort((u1, u2) => u1.IsContainer && !u2.IsContainer ? -1
                : !u1.IsContainer && u2.IsContainer ? 1 : !u1.IsContainer && !u2.IsContainer
                    ? fileComparer(u1, u2, ascending)
                    : folderComparer(u1, u2, ascending)
            );
        }
    }
}
