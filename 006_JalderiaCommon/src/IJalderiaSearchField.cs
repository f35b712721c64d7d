/*
 * Exposes a search field's long id, name, value Type, role, timestamps and filter operator as
 * read-only properties.
 */
using System;
using Jalderia.Base;

namespace Jalderia.Common
{
    public interface IJalderiaSearchField
    {
        long fieldId { get; }
        string name { get; }
        Type type { get; }
        JalderiaSearchFieldRole role { get; }
        DateTime creationTime { get; }
        DateTime modificationTime { get; }
        SearchFilterOperator searchOperation { get; }
    }
}
