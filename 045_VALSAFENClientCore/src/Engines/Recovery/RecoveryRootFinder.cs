using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	/// <summary>
	/// Finds Recovery root element in Check stage tree, if returns false - means error
	/// </summary>
	public class RecoveryRootFinder : IDataUnitEnumerator
	{
		public DataUnit RecoveryRoot { get; private set; }

		/// <summary>
		/// Returning true keeps walking into this container; returning false stops the walk with
		/// RecoveryRoot set.
		/// </summary>
		bool IDataUnitEnumerator.OnContainerUnit(DataUnit unit)
		{
			if(unit.IsChecked == false)
			{
				return true;//all children are unchecked skip the whole container (optimization)
			}

			if(unit.IsChecked == true)
			{
				// A fully checked container with one fully checked child is skipped so the root
				// moves down to the deepest single checked branch.
				if(unit.ChildCount == 1 && unit.Children()[0].IsChecked == true)
				{
					return true;
				}
				RecoveryRoot = unit;
				return false;//container is checked - we're done
			}
			// Reaching here means IsChecked is null (partially checked). Children that are checked
			// or partial both count.
			if(unit.Children().Count(child => !(child.IsChecked == false)) > 1)
			{
				RecoveryRoot = unit;
				return false; //found 2 or more checked children - that's it, they are roots
			}

			return true;
		}

		void IDataUnitEnumerator.OnTerminalUnit(DataUnit unit)
		{
			// A checked leaf makes its parent the root. A later checked leaf overwrites it, so the
			// last one visited wins.
			if(unit.IsChecked == true)
			{
				RecoveryRoot = unit.Parent();
			}
		}
	}
}
