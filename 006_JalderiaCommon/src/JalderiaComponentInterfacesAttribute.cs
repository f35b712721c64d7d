/*
 * Marks enum fields with the interface types a component supports, and answers at run time whether
 * a given component flag lists a given interface.
 */
using System;
using Jalderia.Base;
using Jalderia.Base.Storage;

namespace Jalderia.Common
{
    [AttributeUsage(System.AttributeTargets.Field)]
    public class JalderiaComponentInterfacesAttribute : Attribute
    {
        protected Type[] componentInterfaces;

        public JalderiaComponentInterfacesAttribute(params Type[] interfaces)
        {
            this.componentInterfaces = interfaces;
        }

        /// <summary>
        /// Reads the attribute from the first field that ReflectionHelper.GetEnumMember returns for
        /// the flag. It returns false when there is no field, no attribute, or a null or empty
        /// list. It returns true only when a listed Type is equal to the argument, which is an
        /// exact match and not an assignability check.
        /// </summary>
        public static bool IsDefined(JalderiaComponentFlag component, Type intrfeice)
        {
            var fields = ReflectionHelper.GetEnumMember(component);
            if (fields.Length == 0)
                return false;
            var compInterfaces = Attribute.GetCustomAttribute(fields[0], typeof(JalderiaComponentInterfacesAttribute)) as JalderiaComponentInterfacesAttribute;
            if (compInterfaces == null)
                return false;
            if (compInterfaces.componentInterfaces == null)
                return false;
            if (compInterfaces.componentInterfaces.Length == 0)
                return false;
            foreach (var componentIntrface in compInterfaces.componentInterfaces)
                if (componentIntrface.Equals(intrfeice))
                    return true;
            return false;
        }
    }
}
