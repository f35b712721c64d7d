using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DorbeVex.Common.DB
{
    /// <summary>
    ///   Represents a single row in the databse.
    /// </summary>
    public class DatabaseRow
    {
        /// <summary>
        /// Key matching follows the comparer of the dictionary passed in. Rows built by Database
        /// ignore case.
        /// </summary>
        private readonly Dictionary<string, object> m_Fields;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseRow"/> class.
        /// </summary>
        public DatabaseRow() : this(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseRow"/> class.
        /// </summary>
        /// <param name="fields">The fields in this row.</param>
        public DatabaseRow(Dictionary<string, object> fields)
        {
            // The dictionary is stored, not copied, so Add also changes the caller's dictionary.
            m_Fields = fields;
        }
        /// <summary>
        ///   Gets the <see cref="System.Object" /> with the specified field.
        /// </summary>
        /// <exception cref="System.Data.DataException">is thrown when the row does not contain the field.</exception>
        public object this[string field]
        {
            get
            {
                try
                {
                  return m_Fields[field];
                }
                catch (KeyNotFoundException exception)
                {
                  throw new DataException(string.Format("The query did not include the '{0}' field.", field), exception);
                }
            }
        }

        /// <summary>
        ///   Gets the row content for the specified field as the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field">The field.</param>
        public T As<T>(string field)
        {
            // An empty name is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(field)) { throw new ArgumentNullException("field"); }
            return CastTo<T>(this[field]);
        }

        /// <summary>
        ///   Casts to.
        /// </summary>
        /// <typeparam name="T">The type to cast the value to.</typeparam>
        /// <param name="obj">The value to be casted.</param>
        public static T CastTo<T>(object obj)
        {
            // Null and DBNull give default(T): 0, false or null.
            if (obj == null || obj == DBNull.Value)
            {
                return default(T);
            }

            try
            {
                // Unboxing succeeds only for the exact stored type. A boxed Int64 read as int
                // fails here and falls through to conversion.
                return (T)obj;
            }
            catch (InvalidCastException) { }

            Type type = typeof(T);
            try
            {
                // Casting to an enum. Try casting to the underlying type first.
                if (type.IsEnum)
                {
                    // Get the un underlying type.
                    Type underlying = Enum.GetUnderlyingType(type);

                    // The underlying type is probably an integer, so we use ChangeType to convert to that.
                    // But if it happens to be a string, don't convert.
                    return (obj is string)
                        ? (T)Enum.Parse(type, obj.ToString())
                        : (T)Enum.ToObject(type, Convert.ChangeType(obj, underlying));
                }

                // SQLite does not have a standard DateTime type, so they are stored as something
                // (usually a string, Int64, or Double), which casting fails on.
                // See http://www.sqlite.org/datatype3.html section 2.2
                if (type == typeof(DateTime))
                {
                    // Only text forms parse, using the invariant culture so regional settings
                    // don't change the result. A date stored as a number fails and ends in
                    // InvalidCastException.
                    return (T)(object)DateTime.Parse(obj.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                }

                // Example: Int64 5 requested as int gives 5. An out-of-range value throws
                // OverflowException, which is rethrown below as InvalidCastException.
                return (T)Convert.ChangeType(obj, type);
            }
            catch (Exception ex)
            {
                // If the value of obj is the empty string then treat it as null
                if (obj.Equals(string.Empty))
                {
                    // An empty string requested as int or DateTime gives 0 or DateTime.MinValue
                    // instead of throwing.
                    return default(T);
                }

                // Non nullable enums can cast from empty strings. Which is problematic trying to
                // Convert.ChangeType with it, because that call assumes the conversion will succeed.
                // It returns a default value of 0 in this case instead of throwing an error, this
                // could be considered corrupted data, but at least this will not crash the program.

                throw new InvalidCastException(string.Format("Could not cast {0} to type={1}.", obj, type.Name), ex);
            }
        }

        /// <summary>
        ///   Determines whether [is null] [the specified row].
        /// </summary>
        /// <exception cref="System.ArgumentNullException">is thrown when the value parameter is null or empty.</exception>
        public bool IsNull(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName)) { throw new ArgumentNullException("fieldName"); }
            object result;
            // A missing field counts as null here, while the indexer throws.
            m_Fields.TryGetValue(fieldName, out result);

            if (result == null) { return true; }

            return result == DBNull.Value;
        }

        /// <summary>
        ///   Adds the specified field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="System.ArgumentNullException">is thrown when the value parameter is null or empty.</exception>
        /// <exception cref="System.Data.DataException">is thrown when the field name is already in use.</exception>
        public void Add(string field, object value)
        {
            if (string.IsNullOrEmpty(field)) { throw new ArgumentNullException("field"); }
            // With the default constructor, "Id" and "ID" count as the same field.
            if(m_Fields.ContainsKey(field))
            {
                throw new DataException(string.Format("Field '{0}' already exists.", field));
            }

            m_Fields.Add(field, value);
        }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>The fieldnames in this row in no particular order.</value>
        public string[] Fields { get { return m_Fields.Keys.ToArray(); } }

        /// <summary>
        /// Validates if field exists.
        /// </summary>
        public bool HasField(string field)
        {
            var f = field;
            if (string.IsNullOrEmpty(f)) { return false; }
            // Always ignores case, even for a case-sensitive dictionary, so it can report true for
            // a name the indexer then rejects.
            return m_Fields.Keys.Any(e => e.Equals(f, StringComparison.OrdinalIgnoreCase));
        }
    }
}
