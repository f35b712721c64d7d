/*
 * Combines search filters into junctions over the Base.SearchFilter structure and maps them back
 * into SDK wrappers. A junction is a Base.SearchFilter whose filterOperator is kNone and whose
 * filters array holds the children. SearchFilterHelper uses that marker to re-wrap each child as
 * either a nested MultipleFilter or a SingleFilter.
 */
using System;
using System.Collections.Generic;
using Jalderia.Base;

namespace Jalderia.Sdk.Searching
{
    public class MultipleFilter<TFieldId> : SearchFilter<TFieldId> where TFieldId : struct
    {
        public MultipleFilter(JunctionOperator junctionOperator, IEnumerable<SearchFilter<TFieldId>> searchFilters)
        {
            if (searchFilters == null)
            {
                throw new ArgumentNullException("searchFilters");
            }

            var filters = new List<SearchFilter>();
            // Only each child's underlying Base.SearchFilter is kept; a null element throws
            // NullReferenceException here.
            foreach (var sf in searchFilters)
            {
                filters.Add(sf.JalderiaSearchFilter);
            }

            jalderiaSearchFilter = new SearchFilter(filters.ToArray(), junctionOperator);
        }

        internal MultipleFilter(SearchFilter jalderiaSearchFilter)
        {
            // Accepts only junction nodes, so a leaf filter cannot be wrapped as a junction.
            if (jalderiaSearchFilter.filterOperator != SearchFilterOperator.kNone)
            {
                throw new ArgumentOutOfRangeException("searchFilter.filterOperator");
            }

            this.jalderiaSearchFilter = jalderiaSearchFilter;
        }

        public JunctionOperator JunctionOperator
        {
            get
            {
                return jalderiaSearchFilter.junctionOperator;
            }
        }

        public IEnumerable<SearchFilter<TFieldId>> SearchFilters
        {
            get
            {
                // A new list of new wrappers is built on every read; a null filters array yields
                // an empty sequence.
                var searchFilters = new List<SearchFilter<TFieldId>>();
                if (jalderiaSearchFilter.filters != null)
                {
                    foreach (var filter in jalderiaSearchFilter.filters)
                    {
                        var sf = SearchFilterHelper.MapSearchFilter<TFieldId>(filter);
                        if (sf != null)
                        {
                            searchFilters.Add(sf);
                        }
                    }
                }

                return searchFilters;
            }
        }
    }

    internal static class SearchFilterHelper
    {
        public static SearchFilter<TFieldId> MapSearchFilter<TFieldId>(SearchFilter jalderiaFilter)
            where TFieldId : struct
        {
            // Nested junctions are handled recursively, because each MultipleFilter child is
            // mapped again when its own SearchFilters is read.
            if (jalderiaFilter.filterOperator == SearchFilterOperator.kNone)
            {
                return new MultipleFilter<TFieldId>(jalderiaFilter);                
            }

            return new SingleFilter<TFieldId>(jalderiaFilter);
        }
    }
}
