using System;

namespace DorbeVex.Common
{
    public static class Guard
    {
        /// <summary>
        /// Returns an Act, which throws from With only if assertion is true.
        /// </summary>
        public static Act Against(bool assertion)
        {
            var act = new Act(assertion);
            return act;
        }

        public static void AgainstNull<T>(T x, string name)
        {
            AgainstNull<T>(x,name,String.Format(System.Globalization.CultureInfo.InvariantCulture,Resources.Common_ResourceError_ArgCannotBeNull,name));
        }

        /// <summary>
        /// For value types, x is never null, so this never throws.
        /// </summary>
        public static void AgainstNull<T>(T x, string name, string message)
        {
            if (x == null)
            {
                throw new ArgumentNullException(name, message);
            }
        }

        public static void AgainstNullOrEmpty(string x, string name)
        {
            AgainstNullOrEmpty(x, name, TrimOptions.None);
        }

        public static void AgainstNullOrEmpty(string x, string name, TrimOptions options)
        {
           // x is passed as a second format argument, so the resource text may include the
           // rejected value.
           var message = String.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.Common_ResourceError_ArgCannotBeNullOrEmpty,name,x);
          
          AgainstNullOrEmpty(x,name,message,options);
        }

        public static void AgainstNullOrEmpty(string x, string name, string message, TrimOptions options)
        {
            //only try to trim the string if it isn't null
            if (x != null && options == TrimOptions.None)
            {
                x = x.Trim();
            }
            if (string.IsNullOrEmpty(x))
            {
                throw new ArgumentException(message,name);
            }
        }
    }
}
