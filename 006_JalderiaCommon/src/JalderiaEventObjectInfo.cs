using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Jalderia.Base.Storage;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaEventExceptionInfo
    {
        public string exceptionText;

        /// <summary>
        /// The text is captured at construction time, so the exception object itself is never kept
        /// or serialized. A null e throws here.
        /// </summary>
        public JalderiaEventExceptionInfo(Exception e)
        {
            exceptionText = e.ToString();
        }

        public override string ToString()
        {
            return exceptionText;
        }
    }

    [Serializable]
    public struct JalderiaEventObjectInfo: IFormattable
    {
        public Object eventObject;

        public JalderiaEventObjectInfo(Object eventObject)
        {
            this.eventObject = eventObject;
        }

        public override string ToString()
        {
            return ValueToString(eventObject);
        }

        /// <summary>
        /// format and formatProvider are ignored.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return ToString();
        }

        /// <summary>
        /// Turns any object into readable log text by reflection. Each call starts a fresh set of
        /// already printed objects.
        /// </summary>
        public static string ValueToString(Object obj)
        {
            var printedObjects = new HashSet<object>();
            return ValueToStringInternal(obj, printedObjects);
        }

        private static string ValueToStringInternal(Object obj, HashSet<object> printedObjects)
        {
            if (obj == null)
            {
                return "null";
            }

            try
            {
                Type objType = obj.GetType();

                if (objType == typeof(String))
                {
                    // Strings are quoted so an empty value stays visible in the log.
                    return "'" + (String)obj + "'";
                }

                if (objType.IsPrimitive)
                {
                    return obj.ToString();
                }

                // The method walks the real call stack on each non-primitive value, which is
                // costly for deep or wide graphs.
                var stack = new System.Diagnostics.StackTrace();
                var callStack = stack.GetFrames().Cast<System.Diagnostics.StackFrame>().Select(stackFrame => stackFrame.GetMethod());

                // We have method invocation depth check to avoid the chance of having infinite recursion
                if (callStack.Count(x => x.Name == "ValueToStringInternal") > 10)
                {
                    // More than 10 frames of this method on the stack means the nesting is too
                    // deep, so it stops here.
                    return "stack depth exceeded";
                }

                // As a rule, in case if a type has implemented its own ToString and this methos is invoked for this type a call __down__ the stack for this method
                // means that base type implementation was invoked and we can resort to parselng information on our own. (we do not use base implementations since
                // they may be not informative for our purposes.
                var implementations =  from callingMethod in callStack.Cast<MethodBase>()
                    where callingMethod.DeclaringType == objType 
                      && callingMethod.Name == "ToString" 
                      && callingMethod.GetGenericArguments().Length == 0
                    select callingMethod;

                // A ToString of this exact type further up the stack means that type's ToString
                // led back here. Calling it again would loop, so members are printed by reflection
                // instead.
                var toStringWasInvokedOnBase = implementations.Count() > 0;

                var objToStringDeclareType = objType.GetMethod("ToString", new Type[0])?.DeclaringType;

                // here we check if a object type does declare its own ToString() method
                var typeHasOwnToString = objToStringDeclareType != null
                                      && objToStringDeclareType != typeof(Object)
                                      && objToStringDeclareType != typeof(ValueType);

                // This if is used to avod a possibility of exceptions from Jalderia system code being parsed by us. 
                if (typeHasOwnToString && !toStringWasInvokedOnBase && !(objType.Namespace?.StartsWith("Jalderia.") ?? false))
                {
                    // If a type has own toString implementation and this implementation was not invoked in the middle of ours then use it as string representation
                    return obj.ToString();
                }

                // For reference types we need to avoid infinite recursion because a parsePropertiesForType() can call this method, which can again call it etc.
                if (!objType.IsValueType)
                {
                    // Reference identity here depends on the object's Equals/GetHashCode. A value
                    // seen earlier, even one that is not a cycle, is printed as "duplicate".
                    if (printedObjects.Contains(obj))
                    {
                        return "duplicate";
                    }

                    printedObjects.Add(obj);
                }

                // We deal specially with collections for performance reasons 
                if (objType.GetInterface(typeof(System.Collections.IList).ToString()) != null)
                {
                    return ListToString((System.Collections.IList)obj, printedObjects);
                }

                if (objType.GetInterface(typeof(System.Collections.IDictionary).ToString()) != null)
                {
                    return DictionaryToString((System.Collections.IDictionary)obj, printedObjects);
                }

                // We have dealt with ToString() cases above, but one may wish to use the Formatter's type cast parsing with values that implement IConvertable & IFormattable 
                if (objType.GetInterface(typeof(System.IConvertible).ToString()) != null)
                {
                    return "'" + ((System.IConvertible)obj).ToString(null) + "'";
                }

                if (objType.GetInterface(typeof(System.IFormattable).ToString()) != null)
                {
                    return "'" + ((System.IFormattable)obj).ToString(null, null) + "'";
                }

                // A custom parsing for a struct or class
                StringBuilder objStr = new StringBuilder();
                // Fallback format is TypeName{ a = x, b = y }.
                objStr.Append(objType.Name + "{ ");

                // Value types are never added to printedObjects, so only the depth limit stops
                // recursion through their members.
                var members = ReflectionHelper.GetPublicInstanceMembers(objType, MemberTypes.Field, MemberTypes.Property);

                // get all fields sorted - first the ones whose values of which take one line and then others (needed for nicer formatting)
                var orderedMembers = members
                    .OrderByDescending(x => x.ReflectedType.IsPrimitive)
                    .OrderBy(x => x.Name)
                    .ToArray();

                for (int i = 0; i < orderedMembers.Length; i++)
                {
                    var member = orderedMembers[i];
                    var memberValue = default(object);
                    try
                    {
                        if (member.MemberType == MemberTypes.Field)
                        {
                            memberValue = objType.InvokeMember(member.Name, BindingFlags.GetField, null, obj, null);
                        }
                        else if (member.MemberType == MemberTypes.Property)
                        {
                            memberValue = objType.InvokeMember(member.Name, BindingFlags.GetProperty, null, obj, null);
                        }
                    }
                    catch
                    {
                        // A getter that throws is shown as 'unknown' and does not abort the whole
                        // string.
                        memberValue = "unknown";
                    }

                    objStr.Append(member.Name + " = " + ValueToStringInternal(memberValue, printedObjects));

                    if (i < (orderedMembers.Length - 1))
                    {
                        objStr.Append(", ");
                    }
                }

                objStr.Append(" }");
                return objStr.ToString();
            }
            catch (Exception e)
            {
                // Any reflection failure becomes inline error text, so a log call never throws.
                return " ValueToString error: " + e.Message + " " ;
            }
        }
        
        
        private static string DictionaryToString(System.Collections.IDictionary dict, HashSet<object> printedObjects)
        {
            var dictStr = new StringBuilder();

            if (dict != null)
            {
                dictStr.Append("< ");
                if (dict.Count > 0)
                {
                    System.Collections.IDictionaryEnumerator enumerator = dict.GetEnumerator();
                    // The dictionary is non-empty, so the first MoveNext always succeeds. The loop
                    // adds " ; " only between entries.
                    enumerator.MoveNext();
                    while (true)
                    {
                        var current = enumerator.Current;
                        if (current != null)
                        {
                            // Keys use plain ToString, and a null key would throw and be caught by
                            // the caller's handler.
                            dictStr.Append(enumerator.Entry.Key.ToString() + " = " +
                                           ValueToStringInternal(enumerator.Entry.Value, printedObjects));
                        }

                        if (!enumerator.MoveNext())
                        {
                            break;
                        }

                        dictStr.Append(" ; ");
                    }
                }
                dictStr.Append(" >");
            }
            else
            {
                dictStr.Append("null");
            }
            return dictStr.ToString();
        }

        private static string ListToString(System.Collections.IList list, HashSet<object> printedObjects)
        {
            var listStr = new StringBuilder();
            if (list != null)
            {
                listStr.Append("[ ");
                for (int i = 0; i < list.Count; i++)
                {
                    listStr.Append(ValueToStringInternal(list[i], printedObjects));
                    if (i < list.Count - 1)
                    {
                        listStr.Append(" ; ");
                    }
                }
                listStr.Append(" ]");
            }
            else
            {
                listStr.Append("null");
            }
            return listStr.ToString();
        }
    }
}
