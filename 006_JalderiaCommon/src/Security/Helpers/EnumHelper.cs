/*
 * Caches all values of enum T once per T and returns those whose bits are all set in a given
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalderia.Common.Security.Helpers
{
    public static class EnumHelper<T> where T : struct
    {
        public static readonly IList<Enum> EnumValues;

        static EnumHelper()
        {
            if (!typeof(T).IsEnum)
            {
                throw new InvalidOperationException("Specified type is not a enum");
            }

            EnumValues = Enum.GetValues(typeof(T)).Cast<Enum>().ToList();
        }

        public static IEnumerable<T> GetFlags(Enum value)
        {
            // Uses Enum.HasFlag, so a zero-valued member is always included. Example: for A=1,
            // B=2, C=4 and value A|C, this yields A and C.
            return EnumValues.Where(value.HasFlag).OfType<T>();
        }
    }
}
