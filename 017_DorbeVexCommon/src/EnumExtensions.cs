/*
 * Turns enum values into display text. For a type marked [Flags], GetContainedFlags splits the
 * value into declared members and each part becomes its DescriptionAttribute text or its name,
 * joined with "|". Other enums are resolved directly. GetFlags walks the declared values from the
 * largest down and greedily removes each mask whose bits are all still present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DorbeVex.Common
{
    public static class EnumExtensions
    {
        private static string ResolveEnum(Enum e)
        {
            // A combined or undeclared value has a ToString() that names no field, so GetField
            // returns null and the plain string is used.
            var fi = e.GetType().GetField(e.ToString());
            if (fi == null)
            {
                return e.ToString();
            }

            var attributes =
                (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0)
            {
                return e.ToString();
            }

            // Only the first DescriptionAttribute is used.
            return attributes[0].Description;
        }

        /// <summary>
        /// This yields a description string extracted meaningfully from the 
        /// description attributes in flags enumerations or non-flags
        /// enumerations
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            if (value.GetType().GetCustomAttributes(typeof(FlagsAttribute), true).Any())
            {
                // If the flags cannot be fully decomposed, GetFlags yields nothing and the result
                // is an empty string.
                return string.Join("|", value.GetContainedFlags().Select(ResolveEnum).ToArray());
            }

            return ResolveEnum(value);
        }


        /// <summary>
        /// For flag enumerations, gets all the flag values in the enumeration
        /// </summary>
        public static IEnumerable<Enum> GetContainedFlags(this Enum value)
        {
            return value.GetFlags(Enum.GetValues(value.GetType()).Cast<Enum>().ToArray());
        }

        private static IEnumerable<Enum> GetFlags(this Enum e, Enum[] values)
        {
            ulong bits = Convert.ToUInt64(e);
            var results = new List<Enum>();
            // Enum.GetValues sorts by unsigned magnitude, so a composite member such as AB=3 is
            // matched before A=1 or B=2.
            for (int i = values.Length - 1; i >= 0; i--)
            {
                ulong mask = Convert.ToUInt64(values[i]);
                // A zero member would match every time, so it is skipped here; sorting puts it at
                // index 0.
                if (i == 0 && mask == 0L)
                    break;
                if ((bits & mask) == mask)
                {
                    results.Add(values[i]);
                    bits -= mask;
                }
            }

            // Any leftover bits belong to no declared member, so nothing is returned instead of a
            // partial list.
            if (bits != 0L)
                return Enumerable.Empty<Enum>();

            // The list is reversed back to ascending order, e.g. 5 with A=1, C=4 gives [A, C].
            if (Convert.ToUInt64(e) != 0L)
                return results.Reverse<Enum>();

            // A zero value yields the declared zero member, such as None, if one exists.
            if (bits == Convert.ToUInt64(e) &&
                values.Length > 0 &&
                Convert.ToUInt64(values[0]) == 0L)
                return values.Take(1);

            return Enumerable.Empty<Enum>();
        }
    }


}
