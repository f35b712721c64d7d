/*
 * Common base for the SDK filter wrappers; each holds one Base.SearchFilter, starting as a new
 * empty one that subclass constructors replace.
 */
using Jalderia.Base;

namespace Jalderia.Sdk.Searching
{
    public abstract class SearchFilter<TFieldId> where TFieldId : struct
    {
        protected SearchFilter()
        {
        }

        internal Base.SearchFilter JalderiaSearchFilter
        {
            get
            {
                return jalderiaSearchFilter;
            }

            set
            {
                jalderiaSearchFilter = value;
            }
        }

        protected Base.SearchFilter jalderiaSearchFilter = new Base.SearchFilter();
    }
}
