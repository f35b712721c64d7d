/*
 * Delegate type that maps a field of any type to the DbType of its column.
 */
using System.Data;

namespace Jalderia.Common {
    public delegate DbType JalderiaGetFieldColumnDbType<TField>(TField field);
}
