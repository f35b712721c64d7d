/*
 * Base for composable file filters: By wraps a delegate, and And, Or and Not wrap this filter with
 * another, each returning a new Filter, so a chain such as Filter.By(p).And(q).Not() reads left to
 * right. Subclasses supply SatisfiedWith.
 */
using System;

namespace VALSAFEN.Client.Core.Engine.Filters
{
	public abstract class Filter : IFileFilter
	{
		#region Fabric methods

		/// <summary>
		/// A null predicate throws here, when the filter is built, and not at the first test.
		/// </summary>
		public static Filter By(Func<FileEntry, bool> predicate)
		{
			if (predicate == null)
			{
				throw new ArgumentNullException("predicate");
			}

			return new PredicateFilter(predicate);
		}

		public Filter And(IFileFilter filter)
		{
			return new AndFilter(this, filter);
		}

		public Filter Not()
		{
			return new NotFilter(this);
		}

		public Filter Or(IFileFilter filter)
		{
			return new OrFilter(this, filter);
		}
		#endregion

		#region Implementation of IFileFilter

		public abstract bool SatisfiedWith(FileEntry entry);

		#endregion

		#region Filters

		private class PredicateFilter : Filter
		{
			private readonly Func<FileEntry, bool> predicate;
			public PredicateFilter(Func<FileEntry, bool> predicate)
			{
				this.predicate = predicate;
			}

			public override bool SatisfiedWith(FileEntry entry)
			{
				return this.predicate.Invoke(entry);
			}
		}

		#endregion


	}
}
