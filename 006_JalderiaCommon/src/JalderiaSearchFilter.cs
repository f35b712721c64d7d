/*
 * A search condition over fields of type TField, which can nest further conditions in filters
 * joined by junctionOperator.
 */
using System;
using Jalderia.Common.Resources;
using Jalderia.Base;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaSearchFilter<TField>
    {
        public TField field;
        public SearchFilterOperator filterOperator;
        public Object value;
        /// <summary>
        /// True only when the operator is Empty and there are no children, or every child is itself
        /// empty (checked recursively). Any other operator gives false, even if all children are
        /// empty.
        /// </summary>
        public Boolean IsEmpty
        {
            get
            {
                if (filterOperator != SearchFilterOperator.Empty)
                    return false;

                if (filters != null && filters.Length > 0)
                {
                    var empty = true;
                    foreach (var filter in filters)
                    {
                        if (!filter.IsEmpty)
                        {
                            empty = false;
                            break;
                        }
                    }
                    return empty;
                }
                return true;
            }
        }
        public JalderiaSearchFilter<TField>[] filters;
        public JunctionOperator junctionOperator;
    }
}
