/*
 * Models a filter tree over catalog field values: a leaf compares one field id against a value
 * with an operator, and a branch joins child filters with a junction operator. IsExpression tells
 * a leaf from a branch, IsEmpty treats a branch without non-empty children as empty, and ToString
 * renders the tree in parentheses. IsPassed evaluates the tree against a caller-supplied function
 * that returns the value for a field id, recursing into children. Operators are tested as bit
 * flags, so Not combines with a base operator.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalderia.Base
{
	[Serializable]
	public class SearchFilter
	{
		// backward comatibility before 7.7, we can add new fieils in the end of existing
		// field id in the catalog
		public long fieldId = 0; // 0 = undefined
		/// <summary>
		/// Undefined together with fieldId 0 marks a node as a branch; a node counts as a leaf only
		/// when both are set.
		/// </summary>
		public SearchFilterOperator filterOperator = SearchFilterOperator.Undefined;
		// filter value; compatible to compare to catalog values types 
		public object value = null;
		// collection to aggregate filters
		public SearchFilter[] filters = null;
		/// <summary>
		/// Only read for branches, when evaluating or printing children; leaves always keep And.
		/// </summary>
		public JunctionOperator junctionOperator = JunctionOperator.And;

		/// <summary>
		/// Returns one shared instance, so every caller of Empty sees the same object.
		/// </summary>
		static public SearchFilter Empty { get { return empty; } }

		/// <summary>
		/// Recursive: a leaf is never empty, and a branch is empty when it has no children or all
		/// of its children are empty. For example, a branch holding two empty branches gives true.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if (IsExpression)
					return false;
				if ((filters != null) && filters.Length > 0)
					return !filters.Any(x => !x.IsEmpty);
				return true;
			}
		}

		/// <summary>
		/// A fieldId with an Undefined operator, or an operator with fieldId 0, does not count as a
		/// leaf and is treated as a branch.
		/// </summary>
		public bool IsExpression
		{
			get { return (0 != fieldId) && (SearchFilterOperator.Undefined != filterOperator); }
		}

		static SearchFilter empty = new SearchFilter(); 
		public SearchFilter(){}

		/// <summary>
		/// Builds a leaf; passing fieldId 0 or Undefined yields a node with null filters that
		/// IsPassed accepts as an empty branch.
		/// </summary>
		public SearchFilter(long fieldId, SearchFilterOperator filterOperator, object value)
		{
			this.fieldId = fieldId;
			this.filterOperator = filterOperator;
			this.value = value;
			this.filters = null;
			this.junctionOperator = JunctionOperator.And;
		}

		/// <summary>
		/// Builds a branch; a null or zero-length array gives a filter that IsEmpty reports as
		/// empty and IsPassed accepts.
		/// </summary>
		public SearchFilter(SearchFilter[] filters, JunctionOperator junctionOperator)
		{
			this.fieldId = 0;
			this.filterOperator = SearchFilterOperator.Undefined;
			this.value = null;
			this.filters = filters;
			this.junctionOperator = junctionOperator;
		}

		/// <summary>
		/// Example: leaves (5, Equal, "a") and (7, GreaterThan, 3) joined by Or print as ((5 Equal
		/// 'a') Or (7 GreaterThan '3')); empty children inside a non-empty branch print as (empty).
		/// </summary>
		public override string ToString()
		{
			var b = new StringBuilder();
			if(IsEmpty)
				b.Append("(empty)");
			else
				if(IsExpression)
					b.Append(String.Format("({0} {1} '{2}')", fieldId, filterOperator, value == null ? "null" : value));
					else
					{
						b.Append("(");
						// Reached only for a non-empty branch, so filters is non-null and has at
						// least one element.
						for(int i = 0; i < filters.Length; i++)
						{
							if(0 != i)
								b.Append(String.Format(" {0} ", junctionOperator));
							b.Append(filters[i].ToString());
						}
						b.Append(")");
					}
			return b.ToString();
		}

		/// <summary>
		/// Returns true for empty branches; throws ArgumentNullException, ArgumentException or
		/// NotSupportedException when the operands do not fit the operator.
		/// </summary>
		public bool IsPassed(Func<long, object> getValue)
		{
			var res = true;
			if(IsExpression)
			{
				var v = getValue(fieldId);
				IComparable val = null;
				var cmp = 0;
				// Ordering operators and Between need non-null, comparable operands; Equal, In and
				// Like handle nulls themselves, so they skip this block.
				if((filterOperator & (SearchFilterOperator.Equal | SearchFilterOperator.In | SearchFilterOperator.Like)) == 0)
				{
					// A null filter value or a null catalog value throws here, before any
					// comparison is made.
					if((value == null) || (v == null))
						throw new ArgumentNullException(String.Format("filter operator:{0} for field id:{1} requires not-null comparable values, filter value:{2}, value:{3}", filterOperator, fieldId, value, v), "value");
					// not-null comparable value
					val = GetComparable(v);
					// Between compares against its two bounds further down, so no single
					// comparison is made against the collection itself.
					if((filterOperator & ~SearchFilterOperator.Not) != SearchFilterOperator.Between)
						cmp = val.CompareTo(value);
				}
				// Not is masked off, so Not combined with GreaterThan evaluates as GreaterThan and
				// is inverted afterwards.
				switch (filterOperator & ~SearchFilterOperator.Not)
				{
					case SearchFilterOperator.Between:
						var lst = new ArrayList();
						// A filter value that is not a collection leaves the list empty, which the
						// count check then rejects.
						if((value != null) && value is IEnumerable)
							foreach(var i in value as IEnumerable)
							{
								if(i == null)
									throw new ArgumentException(String.Format("filter operator:{0} for field id:{1} requires not-null operands", filterOperator, fieldId), "filter");
								lst.Add(i);
								// Stopping after a third element is enough to reject collections
								// longer than two.
								if(lst.Count > 2) break;
							}
						if(lst.Count != 2)
							throw new ArgumentException(String.Format("filter operator:{0} for field id:{1} requires a collection of two not-null comparable emlements in the filter value", filterOperator, fieldId), "filter");
						// Both bounds are inclusive: v=5 with bounds {1,5} passes, because 5>=1
						// and 5<=5.
						res = (0 <= val.CompareTo(lst[0])) && (0 >= val.CompareTo(lst[1]));
						break;
					// Uses object.Equals, so the boxed types must match; for example, int 5 does
					// not equal long 5, while two nulls count as equal.
					case SearchFilterOperator.Equal:
						if((value != null) && (v != null))
							res = v.Equals(value);
						else
							res = (value == null) && (v == null);
						break;
					case SearchFilterOperator.GreaterOrEqual:
						res = (0 <= cmp);
						break;
					case SearchFilterOperator.GreaterThan:
						res = (0 < cmp);
						break;
					// True when v equals any element of a collection value, or when v is null and
					// the collection holds a null; a value that is not a collection gives false.
					case SearchFilterOperator.In:
						res = false;
						if(value is IEnumerable)
							if(v != null)
								foreach(var i in value as IEnumerable)
								{
									if(v.Equals(i))
									{
										res = true;
										break;
									}
								}
							else
								foreach(var i in value as IEnumerable)
								{
									if(i == null)
									{
										res = true;
										break;
									}
								}
						break;
					case SearchFilterOperator.LessOrEqual:
						res = (0 >= cmp);
						break;
					case SearchFilterOperator.LessThan:
						res = (0 > cmp);
						break;
					// False when either side is null; otherwise both must be strings, and the test
					// is whether the filter value contains v. For example, value "backup-2" with v
					// "up" passes.
					case SearchFilterOperator.Like:
						res = false;
						if((v != null) && (value != null))
						{
							if(!(value is String))
								throw new ArgumentException(String.Format("filter value of type {0} is not string, filter operator:{1} for field id:{2} requires string operands", value.GetType().Name, filterOperator, fieldId), "filter");
							if(!(v is String))
								throw new ArgumentException(String.Format("value of type {0} is not string, filter operator:{1} for field id:{2} requires string operands", v.GetType().Name, filterOperator, fieldId), "getValue");
							res = (value as String).Contains(v as String);
						}
						break;
					// Any other operator value, once Not is removed, throws.
					default:
						throw new NotSupportedException(String.Format("filter operator {0} is not supported", filterOperator));
				}
				// check negation
				if(filterOperator.HasFlag(SearchFilterOperator.Not))
					res = !res;
			}
			else 
				if((filters == null) || (filters.Length == 0))
					res = true;
				else
				{
					// And stops at the first false child and Or at the first true one; any other
					// junction value evaluates every child. In each case the result is that of the
					// last child evaluated.
					res = false;
					foreach(SearchFilter f in filters)
					{
						res = f.IsPassed(getValue);
						if(JunctionOperator.And == junctionOperator)
						{
							if(!res) break;
						}
						else
							if(JunctionOperator.Or == junctionOperator)
							{
								if(res) break;
							}
					}
				}
			return res;
		}

		/// <summary>
		/// Called only with the non-null catalog value; throws ArgumentException when that value
		/// does not implement IComparable.
		/// </summary>
		IComparable GetComparable(object obj)
		{
			IComparable val = null;
			if(obj != null)
				val = obj as IComparable;
			if(val == null)
				throw new ArgumentException(String.Format("value of type {0} is not comparable, filter operator:{1} for field id:{2} requires comparable operands", obj.GetType().Name, filterOperator, fieldId), "getValue");
			return val;
		}
	}
}
