using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Sdk.Searching;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Meta items selection to include/exclude to/from meta-data search result.
    /// </summary>
    public class MetaItemSelection<TFieldId>
        where TFieldId : struct
    {
        /// <summary>
        /// Constructs the meta item selection.
        /// </summary>
        /// <param name="path">Path to an item.</param>
        /// <param name="filter">Search filter.</param>
        /// <param name="recursive">True if item children also should be included/excluded, 
        /// false if some child items should have a different selection state.</param>
        public MetaItemSelection(string[] path, SearchFilter<TFieldId> filter, bool recursive)
        {
            // The constructor writes into the native object created by the field initializer, so
            // that object is never null on this path.
            jalderiaMetaItemSelection.path = path;
            jalderiaMetaItemSelection.recursive = recursive;
            if (filter != null)
                jalderiaMetaItemSelection.filter = filter.JalderiaSearchFilter;
        }

        #region Private fields

        /// <summary>
        /// The internal constructor replaces this instance, so a null argument there makes every
        /// property below throw.
        /// </summary>
        protected MetaItemSelection jalderiaMetaItemSelection = new MetaItemSelection();

        #endregion

        #region Constructors

        internal MetaItemSelection(MetaItemSelection jalderiaMetaItemSelection)
        {
            this.jalderiaMetaItemSelection = jalderiaMetaItemSelection;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets a recursive selection of all items with an empty filter.
        /// </summary>
        public static IEnumerable<MetaItemSelection<TFieldId>> Empty
        {
            get
            {
                // A null path together with recursive = true selects every item.
                return new[] {new MetaItemSelection<TFieldId>(null, SingleFilter<TFieldId>.Empty, true)};
            }
        }

        /// <summary>
        /// Path to an item.
        /// </summary>
        public string[] Path
        {
            get { return jalderiaMetaItemSelection.path; }
        }

        /// <summary>
        /// Search filter.
        /// </summary>
        public SearchFilter<TFieldId> Filter
        {
            get
            {
                SearchFilter<TFieldId> res = null;

                // A set operator marks a single filter; otherwise a non-null filters array marks a
                // compound filter. If neither holds, null is returned, which includes a selection
                // built with a null filter.
                if (jalderiaMetaItemSelection.filter.filterOperator != SearchFilterOperator.None)
                    res = new Searching.SingleFilter<TFieldId>(jalderiaMetaItemSelection.filter);
                else if (jalderiaMetaItemSelection.filter.filters != null)
                    res = new Searching.MultipleFilter<TFieldId>(jalderiaMetaItemSelection.filter);

                return res;
            }
        }

        /// <summary>
        /// True if item children also should be included/excluded, 
        /// false if some child items should have a different selection state.
        /// </summary>
        public bool Recursive
        {
            get { return jalderiaMetaItemSelection.recursive; }
        }

        #endregion

        #region Internal properties

        internal MetaItemSelection JalderiaMetaItemSelection
        {
            get { return jalderiaMetaItemSelection; }
        }

        #endregion
    }
}
