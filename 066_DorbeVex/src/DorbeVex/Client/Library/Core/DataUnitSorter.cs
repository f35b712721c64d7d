using VALSAFEN.Client.Core.Engines.Domain;
using System;

namespace DorbeVex.Client.Library.Core
{
	public class DataUnitSorter
	{
		/// <summary>
		/// Each comparer swaps its operands when the order is descending. For example, sizes 5 and
		/// 9 give 9 before 5.
		/// </summary>
		private readonly Func<DataUnit, DataUnit, bool, int> extensionComparer;
		private readonly Func<DataUnit, DataUnit, bool, int> modificationTimeComparer;
		private readonly Func<DataUnit, DataUnit, bool, int> sizeComparer;

		public DataUnitSorter()
		{
			// NOTE: they should cache themselves!
			extensionComparer =
				(left, right, asc) =>
				!asc ? StringComparer.OrdinalIgnoreCase.Compare(right.Extension, left.Extension) :
					StringComparer.OrdinalIgnoreCase.Compare(left.Extension, right.Extension);
			modificationTimeComparer =
				(left, right, asc) =>
				!asc ? right.ModificationTime.CompareTo(left.ModificationTime) :
					left.ModificationTime.CompareTo(right.ModificationTime);
			sizeComparer = (left, right, asc) =>
			               !asc ? right.Size.CompareTo(left.Size) :
				               left.Size.CompareTo(right.Size);
		}

		public void SortByName(DataUnit[] units, bool ascending)
		{
			if (units == null)
				throw new ArgumentNullException("units");

			// Folders always come before files in both directions. Only the name order is reversed
			// by the ascending flag.
			Array.Sort(units,
				(left, right) =>
				{
					// compare types
					if (left.IsContainer)
					{
						if (!right.IsContainer) return -1;
					}
					else
					{
						if (right.IsContainer) return 1;
					}

					// compare names
					return ascending ?
						StringComparer.OrdinalIgnoreCase.Compare(left.Name, right.Name) :
						StringComparer.OrdinalIgnoreCase.Compare(right.Name, left.Name);
				});
		}

		public void SortByTime(DataUnit[] units, bool ascending)
		{
			Sort(units, ascending, modificationTimeComparer);
		}

		public void SortBySize(DataUnit[] units, bool ascending)
		{
			Sort(units, ascending, sizeComparer);
		}

		public void SortByExtension(DataUnit[] units, bool ascending)
		{
			Sort(units, ascending, extensionComparer);
		}

		/// <summary>
		/// Folders come first and are always sorted by name ascending, whatever the flag. Only
		/// files are ordered by the given comparer.
		/// </summary>
		private void Sort(DataUnit[] units, bool ascending, Func<DataUnit, DataUnit, bool, int> sorter)
		{
			if (units == null)
				throw new ArgumentNullException("units");

			Array.Sort(units,
				(left, right) =>
				{
					// compare types
					if (left.IsContainer)
					{
						return right.IsContainer ?
							// both are containers, sort them by name
							StringComparer.OrdinalIgnoreCase.Compare(left.Name, right.Name) :
							// folders first
							-1;
					}
					if (right.IsContainer)
						return 1;

					// sort files by properties
					return sorter(left, right, ascending);
				});
		}
	}
}
