using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNet.SignalR.Client.Hubs;

using VALSAFEN.Utils.Rc;

using VALSAFEN.Contracts.RemoteControl;
using System.Reflection;


namespace VALSAFEN.Utils.Rc
{ 
    /// <summary>
    /// Dumping object extensions
    /// Code could be not very performance friendly, so should use only for debug purposes
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// One object will copy public properties to secord object
        /// </summary>
        /// <param name="sourceObject">Object to copy properties from</param>
        /// <param name="destObject">Object to copy properties to</param>
        public static void CopyObject(this object sourceObject, object destObject)
        {
            // Only properties on the destination type are walked, so source-only properties are
            // ignored.
            PropertyInfo[] destProperties = destObject.GetType().GetProperties();

            foreach (PropertyInfo p in destProperties)
            {
                // Read-only destination properties are skipped rather than raising on SetValue.
                if (!p.CanWrite)
                    continue;

                // The match is by name only; if the types differ, SetValue throws.
                var sourceProperty = sourceObject.GetType().GetProperty(p.Name);
                if (sourceProperty != null && sourceProperty.CanRead)
                {
                    p.SetValue(destObject, sourceProperty.GetValue(sourceObject, null), null);
                }
            }
        }


        /// <summary>
        /// Extract object property values like string "PropertyName=PropertyValue, PropertyName=PropertyValue ..."
        /// Properties whose name contains "password" are skipped (not included into returning string).
        /// </summary>
        public static string DumpPropertyValues(this object instance, string separator=", ")
        {
            // A null instance dumps as an empty string instead of throwing.
            if (instance == null)
                return string.Empty;

            List<string> output = new List<string>();
            PropertyInfo[] properties = instance.GetType().GetProperties();

            object propertyValue;
            object pObj;
            foreach (PropertyInfo p in properties)
            {
                // The match ignores case, so "UserPassword" and "PASSWORD" are both left out.
                if (p.Name.ToLower().Contains("password"))
                    continue;

                propertyValue = p.GetValue(instance, null);
                // String values are quoted so empty or spaced values stay visible, as in Name='a
                // b', Id=5.
                pObj = (p.PropertyType == typeof(string)) ? string.Format("'{0}'", propertyValue) : propertyValue;
                output.Add(string.Format("{0}={1}", p.Name, pObj));
            }

            return string.Join(separator, output.ToArray());
        }
    }


}
