/*
 * Argument checks written as extension methods on any value, declared in namespace System so they
 * are in scope wherever System is imported. Each family of overloads funnels into its most
 * specific overload, which does the test and throws. The shorter overloads only fill in a default
 * name, trim option or message, which they build with invariant culture from the templates below.
 * Against works differently: it returns an Act, so a caller states the failing condition and picks
 * the exception type in a single chain.
 */
using System.Collections.Generic;
using DorbeVex.Common;

namespace System
{
    /// <summary>
    /// Argument checks; each check hands back the value it checked, so it can be assigned in one line.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Templates for the built messages: {0} is the parameter name, {1} the checked value and
        /// {2} the bound it was compared with.
        /// </summary>
        private const string ArgCannotBeNull = "Argument '{0}' cannot be null.";
        private const string ArgCannotBeNullOrEmpty = "Argument '{0}' cannot be null or empty: '{1}'.";
        private const string ArgCannotBeEmpty = "Argument '{0}' cannot be empty.";
        private const string ArgCannotBeLess = "Argument '{0}' ({1}) cannot be less than {2}.";
        private const string ArgCannotBeLessOrEqual = "Argument '{0}' ({1}) cannot be less than or equal to {2}.";

        /// <summary>
        /// The assertion is the failure condition, not the expectation: Guard.Against(count &lt;
        /// 0).With&lt;ArgumentException&gt;("...") throws for count -1 and does nothing for 0.
        /// </summary>
        public static Act Against(bool assertion)
        {
            var act = new Act(assertion);
            return act;
        }

        public static T AgainstNull<T>(this T x, string name = null)
        {
            // With name left null, String.Format writes null as an empty string, so the message
            // reads "Argument '' cannot be null."
            return AgainstNull<T>(x,name,String.Format(System.Globalization.CultureInfo.InvariantCulture,ArgCannotBeNull,name));
        }

        public static T AgainstNull<T>(this T x, string name, string message)
        {
            // For a non-nullable value type T this comparison is always false, so the check never
            // throws; a Nullable<T> without a value does throw.
            if (x == null)
            {
                throw new ArgumentNullException(name, message);
            }
            return x;
        }

        public static string AgainstNullOrEmpty(this string x, string name = null)
        {
            // The one-argument form trims, so a string of only spaces fails.
            return AgainstNullOrEmpty(x, name, TrimOptions.DoTrim);
        }

        public static string AgainstNullOrEmpty(this string x, string name, TrimOptions options)
        {
           // The message embeds the checked value itself, so a rejected "   " shows up between the
           // quotes.
           var message = String.Format(System.Globalization.CultureInfo.InvariantCulture, ArgCannotBeNullOrEmpty,name,x);
          
          return AgainstNullOrEmpty(x,name,message,options);
        }

        public static string AgainstNullOrEmpty(this string x, string name, string message, TrimOptions options)
        {
            // The untrimmed input is kept and returned, because trimming only decides the test: "
            // a " passes and comes back as "  a ", not "a".
            var value = x;
            //only try to trim the string if it isn't null
            if (x != null && options == TrimOptions.DoTrim)
            {
                x = x.Trim();
            }
            // With any option other than DoTrim, "   " passes and only null or "" throw.
            if (string.IsNullOrEmpty(x))
            {
                throw new ArgumentException(message,name);
            }
            return value;
        }

        /// <summary>
        /// Throws when the value is its type's default (all fields empty).
        /// </summary>
        public static T AgainstEmpty<T>(this T value, string name) where T : struct
        {
            // Equality with default(T) means 0 for an int, Guid.Empty, DateTime.MinValue or a
            // struct whose fields are all default each count as empty.
            if (EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                throw new ArgumentException(String.Format(System.Globalization.CultureInfo.InvariantCulture, ArgCannotBeEmpty, name), name);
            }
            return value;
        }

        public static T AgainstLess<T>(this T value, T min, string parameterName) where T : IComparable<T>
        {
            // The bound is inclusive: AgainstLess(5, 5, "n") returns 5, while 4 throws
            // ArgumentOutOfRangeException carrying the value.
            if (value.CompareTo(min) < 0)
            {
                throw new ArgumentOutOfRangeException(parameterName, value, String.Format(System.Globalization.CultureInfo.InvariantCulture, ArgCannotBeLess, parameterName, value, min));
            }
            return value;
        }

        public static T AgainstLessOrEquals<T>(this T value, T bound, string parameterName) where T : IComparable<T>
        {
            // Equality also fails here: AgainstLessOrEquals(5, 5, "n") throws, 6 is returned.
            if (value.CompareTo(bound) <= 0)
            {
                throw new ArgumentOutOfRangeException(parameterName, value, String.Format(System.Globalization.CultureInfo.InvariantCulture, ArgCannotBeLessOrEqual, parameterName, value, bound));
            }
            return value;
        }

        public static T AgainstLessZerro<T>(this T value, string parameterName) where T : struct, IComparable<T>
        {
            // default(T) is zero for the numeric types, so 0 passes this check but fails
            // AgainstLessOrEqualsZerro below.
            return AgainstLess(value, default(T), parameterName);
        }

        public static T AgainstLessOrEqualsZerro<T>(this T value, string parameterName) where T : struct, IComparable<T>
        {
            return AgainstLessOrEquals(value, default(T), parameterName);
        }
    }
}
