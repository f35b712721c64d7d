/*
 * Builds the text of a SQL SELECT from a table name, fields and raw expressions, a tree of search
 * filters and a sort order. Each field is turned into a column name and a database type through
 * the two delegates given to the constructor. Query assembles the columns, FROM, WHERE, ORDER BY
 * and LIMIT parts in that order, and caches the result until a property setter clears it.
 * QueryWhere and QueryOrder rebuild their clause on each call and return it without its keyword.
 * Filter values are written into the text as literals, not as parameters.
 */
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Jalderia.Common;
using Jalderia.Base;
using Jalderia.Base.Errors;
using System;

namespace Jalderia.Common
{
    public class JalderiaSelectQueryBuilder<TField> : ICloneable
    {
        private JalderiaGetFieldColumnName<TField> getFieldColumnName;
        private JalderiaGetFieldColumnDbType<TField> getFieldColumnDbType;
        private TField[] fields;
        private string[] expressions;
        private JalderiaSearchFilter<TField> filter;
        private JalderiaSearchOrder<TField>[] orders;
        private bool limit;
        /// <summary>
        /// Cached result of Query; null means it must be rebuilt. The setters clear it, but
        /// changing an element of the Fields, Expressions or Orders arrays in place does not.
        /// </summary>
        private string query;

        public string TableName { get; private set;}

        /// <summary>
        /// The arrays are stored as passed, not copied, and no argument is checked here, so a bad
        /// delegate or filter only fails when a clause is built.
        /// </summary>
        public JalderiaSelectQueryBuilder(string tableName, JalderiaGetFieldColumnName<TField> getFieldColumnName, 
            JalderiaGetFieldColumnDbType<TField> getFieldColumnDbType, TField[] fields, string[] expressions,
            JalderiaSearchFilter<TField> filter, JalderiaSearchOrder<TField>[] orders, bool limit)
        {
            TableName = tableName;
            this.getFieldColumnName = getFieldColumnName;
            this.getFieldColumnDbType = getFieldColumnDbType;
            this.fields = fields;
            this.expressions = expressions;
            this.filter = filter;
            this.orders = orders;
            this.limit = limit;
        }

        public bool Limit {
            get { return limit; }
            set 
            { 
                this.limit = value;
                query = null;
            }
        }

        public TField[] Fields
        {
            get { return fields; }
            set 
            { 
                this.fields = value;
                query = null;
            }
        }

        /// <value>
        ///     <para>Exnpressions</para>
        /// </value>
        public string[] Expressions
        {
            get { return expressions; }
            set 
            { 
                this.expressions = value;
                query = null;
            }
        }

        /// <value>
        ///     <para>Search Filter</para>
        /// </value>
        public JalderiaSearchFilter<TField> Filter
        {
            get { return filter; }
            set 
            { 
                this.filter = value;
                query = null;
            }
        }

        /// <value>
        ///     <para>Search order</para>
        /// </value>
        public JalderiaSearchOrder<TField>[] Orders
        {
            get { return orders; }
            set 
            { 
                this.orders = value;
                query = null;
            }
        }

        /// <summary>
        /// Writes fields first, then expressions, as one comma-separated list that starts with a
        /// space. For example, fields mapping to Id and Name plus the expression "COUNT(*)" give "
        /// Id,Name,COUNT(*)".
        /// </summary>
        private void AppendColumnListString(StringBuilder builder)
        {
            bool first = true;
            if (Fields != null)
            {
                foreach (TField field in Fields)
                {
                    if (first)
                    {
                        builder.Append(' ');
                        first = false;
                    }
                    else
                    {
                        builder.Append(',');
                    }
                    builder.Append(getFieldColumnName(field));
                }
            }

            if (Expressions != null)
            {
                foreach (string expr in Expressions)
                {
                    if (first)
                    {
                        builder.Append(' ');
                        first = false;
                    }
                    else
                    {
                        builder.Append(',');
                    }
                    builder.Append(expr);
                }
            }

        }

        /// <summary>
        /// The WHERE keyword is added only for a non-empty filter, so an empty filter leaves no
        /// clause at all.
        /// </summary>
        private void AppendWhereString(StringBuilder builder)
        {
            if (Filter.IsEmpty) return;
            builder.Append(" WHERE ");
            builder.Append(AppendWhere(Filter));
        }

        /// <summary>
        /// AppendWhereString помощник
        /// </summary>
        private string AppendWhere(JalderiaSearchFilter<TField> filter)
        {
            // An empty filter gives an empty string.
            if (filter.IsEmpty) return "";
            // A filter is either one comparison, selected by filterOperator, or a group of child
            // filters; a filter that has both is rejected.
            if (filter.filterOperator != SearchFilterOperator.None && filter.filters != null)
                throw new JalderiaException(string.Format("Incorrect filter, both operation setted: field criterian '{0} {1} {2}' and filters list",
                    filter.field, filter.filterOperator, filter.value));
            StringBuilder builder = new StringBuilder();
            if (filter.filterOperator != SearchFilterOperator.None)
            {
                DbType columnDbType = getFieldColumnDbType(filter.field);
                string columnName = getFieldColumnName(filter.field);
                builder.Append('(').Append(columnName);
                // NotOperator is a flag bit on the operator. It is read here and masked out of the
                // switch value, so each case writes its own negated form.
                bool notOperator = (filter.filterOperator & SearchFilterOperator.NotOperator) != 0;
                // Every case writes after the "(column" already in the builder, and the
                // parenthesis added after the switch closes it. For example, Gt with 5 on column
                // Age gives "(Age > 5)".
                switch (filter.filterOperator & ~SearchFilterOperator.NotOperator)
                {
                    case SearchFilterOperator.Between:
                        // The value must enumerate to exactly two items, the lower and upper
                        // bound. A null or non-enumerable value gives an empty list, which this
                        // check rejects.
                        ArrayList betweenList = GetArray(filter.value as IEnumerable);
                        if (betweenList.Count != 2)
                        {
                            throw new ArgumentException("incorrect operand count for <Between> operator");
                        }
                        if (notOperator) builder.Append(" NOT");
                        builder.Append(" BETWEEN ");
                        AppendFilterValueString(builder, columnDbType, betweenList[0]);
                        builder.Append(" AND ");
                        AppendFilterValueString(builder, columnDbType, betweenList[1]);
                        break;
                    case SearchFilterOperator.Eq:
                        // Equality with null or DBNull is written as IS NULL, or IS NOT NULL when
                        // negated, because "= NULL" never matches in SQL.
                        if (filter.value == null || filter.value == DBNull.Value)
                        {
                            if (notOperator)
                            {
                                builder.Append(" IS NOT NULL ");
                            }
                            else
                            {
                                builder.Append(" IS NULL ");
                            }
                        }
                        else
                        {
                            if (notOperator)
                            {
                                builder.Append(" <> ");
                            }
                            else
                            {
                                builder.Append(" = ");
                            }
                            AppendFilterValueString(builder, columnDbType, filter.value);
                        }
                        break;
                    case SearchFilterOperator.Gt:
                        // Negated comparisons flip the operator instead of writing NOT:
                        // not-greater-than becomes "<=", and Ge, Lt and Le flip the same way.
                        if (notOperator)
                        {
                            builder.Append(" <= ");
                        }
                        else
                        {
                            builder.Append(" > ");
                        }
                        AppendFilterValueString(builder, columnDbType, filter.value);
                        break;
                    case SearchFilterOperator.Ge:
                        if (notOperator)
                        {
                            builder.Append(" < ");
                        }
                        else
                        {
                            builder.Append(" >= ");
                        }
                        AppendFilterValueString(builder, columnDbType, filter.value);
                        break;
                    case SearchFilterOperator.Lt:
                        if (notOperator)
                        {
                            builder.Append(" >= ");
                        }
                        else
                        {
                            builder.Append(" < ");
                        }
                        AppendFilterValueString(builder, columnDbType, filter.value);
                        break;
                    case SearchFilterOperator.Le:
                        if (notOperator)
                        {
                            builder.Append(" > ");
                        }
                        else
                        {
                            builder.Append(" <= ");
                        }
                        AppendFilterValueString(builder, columnDbType, filter.value);
                        break;
                    case SearchFilterOperator.In:
                        // The values become a parenthesised, comma-separated list, so 1, 2, 3 on
                        // column Id gives "(Id IN (1,2,3))". An empty list is rejected.
                        ArrayList valueList = GetArray(filter.value as IEnumerable);
                        if (valueList.Count == 0)
                        {
                            throw new ArgumentException("incorrect operand count for <In> operator");
                        }
                        if (notOperator) builder.Append(" NOT");
                        builder.Append(" IN ");
                        bool first = true;
                        for (int i = 0; i < valueList.Count; i++)
                        {
                            if (first)
                            {
                                builder.Append('(');
                                first = false;
                            }
                            else
                            {
                                builder.Append(',');
                            }
                            AppendFilterValueString(builder, columnDbType, valueList[i]);
                        }
                        builder.Append(')');
                        break;
                    // Like honours the NOT flag as well.
                    case SearchFilterOperator.Like:
                        if (notOperator) builder.Append(" NOT");
                        builder.Append(" LIKE ");
                        AppendFilterValueString(builder, columnDbType, filter.value);
                        break;
                    case SearchFilterOperator.BitSet:
                        ArrayList valueArray;
                        // A value that does not implement IEnumerable is treated as a list with
                        // one item.
                        var valueCollection = filter.value as IEnumerable;
                        if (valueCollection == null)
                        {
                            valueArray = new ArrayList(1);
                            valueArray.Add(filter.value);
                        }
                        else
                        {
                            valueArray = GetArray(valueCollection);
                        }
                        int valueCount = valueArray.Count;
                        // Removes the column name just written after "(", because each bit test
                        // below writes the column itself.
                        builder.Remove(builder.Length - columnName.Length, columnName.Length);
                        for (int index = 0; index < valueCount; index++)
                        {
                            if (valueArray[index] == null || valueArray[index] == DBNull.Value)
                            {
                                throw new ArgumentException("incorrect value null for <BitSet> operator");
                            }
                            // Convert.ToUInt64 throws for negative numbers, so only non-negative
                            // flags reach the checks below.
                            ulong flag = Convert.ToUInt64(valueArray[index]);
                            if (flag == 0)
                            {
                                throw new ArgumentException("incorrect value 0 for <BitSet> operator");
                            }
                            // flag & (flag - 1) clears the lowest set bit, so the result is
                            // non-zero only when more than one bit is set. A flag of 4 passes; a
                            // flag of 6 is rejected.
                            if ((flag & (flag - 1)) != 0)
                            {
                                throw new ArgumentException(string.Format("can check only one bit at <BitSet> operator, but value is {0}", flag.ToString()));
                            }
                            // The loop raises guard to the power of two equal to flag, and the bit
                            // is then tested with modulo arithmetic. For flag 4, guard is 4 and
                            // the test is "(Mask % 8 >= 4)", which is true when bit 2 is set;
                            // negated it becomes "< 4". Several flags are joined with OR inside
                            // the outer parentheses.
                            ulong guard = 1;
                            for (; guard < flag; guard *= 2) ;
                            builder.AppendFormat("({0} % {1} {2} {3})", columnName, guard * 2, notOperator ? "<" : ">=", guard);
                            if (index < valueCount - 1)
                            {
                                builder.Append(" OR ");
                            }
                        }
                        break;
                    default:
                        break;
                }
                builder.Append(')');
            }
            else if (filter.filters != null && filter.filters.Length > 0)
            {
                // Child clauses are joined with the junction operator's text, and each is wrapped
                // in its own parentheses. Children whose clause is empty are skipped, so no
                // junction is left dangling. Two children "a = 1" and "b = 2" joined with AND give
                // "((a = 1)) AND ((b = 2))".
                bool first = true;
                foreach (JalderiaSearchFilter<TField> elem in filter.filters)
                {
                    string elemWhere = AppendWhere(elem);
                    if (elemWhere.Length == 0) continue;
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        builder.Append(" " + filter.junctionOperator + " ");
                    }
                    builder.Append('(');
                    builder.Append(elemWhere);
                    builder.Append(')');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes a value as an SQL literal. Strings double their single quotes. Other types are
        /// written as invariant-culture text, and enums as their integer value.
        /// </summary>
        private void AppendFilterValueString(StringBuilder builder, DbType columnDbType, object value)
        {
            // A null equality test never reaches this point, because Eq turns it into IS NULL.
            if (value == null)
                throw new ArgumentNullException("null value is not allowed for the filter argument");
            switch (columnDbType)
            {
                case DbType.DateTime:
                    // The value is written at whole-second precision in invariant culture and
                    // passed through strftime, whose %f gives the seconds with three decimals.
                    builder.AppendFormat("strftime('%Y-%m-%d %H:%M:%f', '{0}')", Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                    break;
                case DbType.Boolean:
                    // Booleans are written as 1 or 0; the cast throws if the value is not a bool.
                    builder.Append(Convert.ToInt32((bool)value).ToString());
                    break;
                case DbType.Binary:
                    throw new ArgumentException("binary column cannot be used in the search filter");
                case DbType.String:
                    builder.Append('\'');
                    // For example, it's becomes 'it''s'.
                    builder.Append(value.ToString().Replace("'", "''"));
                    builder.Append('\'');
                    break;
                default:
                    // Enums are written as their integer value, so a member whose value is 3
                    // appears as 3, not as its name.
                    if (value.GetType().IsEnum)
                    {
                        builder.Append(Convert.ToInt64(value).ToString());
                        break;
                    }
                    // Invariant culture keeps "." as the decimal separator whatever the thread's
                    // culture, so 1.5 is written as "1.5".
                    builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }

        private void AppendLimitString(StringBuilder builder)
        {
            if (Limit)
            {
                // The limit and offset are left in the query text as the placeholders {0} and {1}.
                builder.Append(" LIMIT {0} OFFSET {1}");
            }
        }

        private void AppendOrderByString(StringBuilder builder) {
            JalderiaSearchOrder<TField>[] orders = Orders;
            if (orders == null)
            {
                return;
            }
            bool first = true;
            foreach (JalderiaSearchOrder<TField> order in orders)
            {
                // Ordering by a binary column is rejected before anything is written for that
                // field.
                if (getFieldColumnDbType(order.field) == DbType.Binary)
                {
                    throw new ArgumentException("binary column cannot be used in the \"order by\" clause");
                }
                if (first)
                {
                    builder.Append(" ORDER BY ");
                    first = false;
                }
                else
                {
                    builder.Append(',');
                }
                builder.Append(getFieldColumnName(order.field));
                // Fields sort ascending unless descendant is set, giving for example " ORDER BY
                // Name,Id DESC".
                if (order.descendant)
                {
                    builder.Append(" DESC");
                }
            }
        }

        /// <summary>
        /// Built once and then reused, for example "SELECT Id,Name FROM T WHERE (Id &gt; 5) ORDER
        /// BY Name".
        /// </summary>
        public string Query {
            get {
                if (query == null) {
                    StringBuilder builder = new StringBuilder("SELECT");
                    AppendColumnListString(builder);
                    builder.Append(" FROM ");
                    builder.Append(TableName);
                    AppendWhereString(builder);
                    AppendOrderByString(builder);
                    AppendLimitString(builder);
                    query = builder.ToString();
                }
                return query;
            }
        }

        public string QueryWhere {
            get {
                StringBuilder builder = new StringBuilder();
                AppendWhereString(builder);
                string q = builder.ToString();
                if (q.Length > 0)
                {
                    // The clause always begins with " WHERE ", so the first match is the keyword
                    // itself. Skipping its five letters and one space leaves only the condition,
                    // for example "(Id > 5)".
                    int l = q.IndexOf("WHERE", System.StringComparison.InvariantCultureIgnoreCase);
                    if (l > -1)
                    {
                        q = q.Substring(l + 6).TrimStart();
                    }
                }
                return q;
            }
        }

        public string QueryOrder
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                AppendOrderByString(builder);
                string q = builder.ToString();
                if (q.Length > 0)
                {
                    // Skips the eight characters of "ORDER BY" and trims the space after them,
                    // leaving for example "Name,Id DESC".
                    int l = q.IndexOf("ORDER BY", System.StringComparison.InvariantCultureIgnoreCase);
                    if (l>-1) {
                       q = q.Substring(l + 8).TrimStart();
                    }
                }
                return q;
            }
        }

        #region ICloneable impelmentation

        /// <summary>
        /// The copy shares the same arrays and delegates as this builder, and its query cache
        /// starts empty.
        /// </summary>
        public object Clone()
        {
            return new JalderiaSelectQueryBuilder<TField>(TableName, getFieldColumnName, getFieldColumnDbType, Fields, Expressions, Filter, Orders, Limit);
        }

        /// <summary>
        /// Copies any enumerable into a list. Null gives an empty list, which the callers' count
        /// checks then reject.
        /// </summary>
        private ArrayList GetArray(IEnumerable values)
        {
            ArrayList result = new ArrayList();
            if (values != null)
            {
                IEnumerator enumerator = values.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    result.Add(enumerator.Current);
                }
            }
            return result;
        }
        #endregion
    }
}
