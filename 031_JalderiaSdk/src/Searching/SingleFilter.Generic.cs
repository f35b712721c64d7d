/*
 * Wraps one field comparison as a Base.SearchFilter, validating the operator and value before
 * storing them. The field id is stored as a 64-bit number and turned back into TFieldId with
 * Enum.ToObject, which throws unless TFieldId is an enum. FilterOperator and SearchFilterOperator
 * are cast to each other by numeric value.
 */
using System;
using System.Collections;
using Jalderia.Base;

namespace Jalderia.Sdk.Searching
{
    public class SingleFilter<TFieldId> : SearchFilter<TFieldId> where TFieldId : struct
    {
        public SingleFilter(FilterOperator filterOperator, TFieldId fieldId, object value)
        {
            // Rejects any operator other than kNone whose bits above the lowest one are all clear.
            if ((filterOperator != FilterOperator.kNone) && (((int)filterOperator & ~1) == 0))
            {
                throw new ArgumentOutOfRangeException("filterOperator");
            }

            const string cErrorMsg = "the {0} operator requires {1} value";
            if (filterOperator.HasFlag(FilterOperator.kLike))
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!(value is string))
                {
                    throw new ArgumentException(String.Format(cErrorMsg, filterOperator, "string"), "value");
                }
            }

            if (filterOperator.HasFlag(FilterOperator.kBetween) || filterOperator.HasFlag(FilterOperator.kIn))
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!(value is IEnumerable))
                {
                    throw new ArgumentException(String.Format(cErrorMsg, filterOperator, "IEnumerable"), "value");
                }

                // The value is enumerated once only to count its items: kBetween needs exactly
                // two, so new[] { 1, 5 } passes and new[] { 1 } throws; kIn needs at least one, so
                // an empty array throws.
                var length = 0;
                foreach (var e in (IEnumerable)value)
                {
                    length++;
                }

                if (filterOperator.HasFlag(FilterOperator.kBetween) && length != 2)
                {
                    throw new ArgumentException(
                        String.Format(
                            "the {0} operator requires a IEnumerable value containing two items", filterOperator),
                        "value");
                }

                if (filterOperator.HasFlag(FilterOperator.kIn) && length == 0)
                {
                    throw new ArgumentException(
                        String.Format(
                            "the {0} operator requires a IEnumerable value containing a least one item", filterOperator),
                        "value");
                }
            }

            jalderiaSearchFilter = new SearchFilter(Convert.ToInt64(fieldId), (SearchFilterOperator)filterOperator, value);
        }

        /// <summary>
        /// Chains to the public constructor, so a mapped filter is validated again and a new
        /// Base.SearchFilter is built from its operator, field id and value.
        /// </summary>
        internal SingleFilter(SearchFilter jalderiaSearchFilter)
            : this((FilterOperator)jalderiaSearchFilter.filterOperator, (TFieldId)Enum.ToObject(typeof(TFieldId), jalderiaSearchFilter.fieldId), jalderiaSearchFilter.value)
        {
        }

        public static SingleFilter<TFieldId> Empty
        {
            get
            {
                // Uses kNone, which skips the operator check, with the default field id and a null
                // value; every read returns a new instance.
                return new SingleFilter<TFieldId>(FilterOperator.kNone, default(TFieldId), null);
            }
        }

        public FilterOperator FilterOperator
        {
            get
            {
                return (FilterOperator)JalderiaSearchFilter.filterOperator;
            }
        }

        public TFieldId FieldId
        {
            get
            {
                return (TFieldId)Enum.ToObject(typeof(TFieldId), JalderiaSearchFilter.fieldId);
            }
        }

        public object Value
        {
            get
            {
                return JalderiaSearchFilter.value;
            }
        }
    }
}
