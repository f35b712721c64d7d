/*
 * Declares on an enum member which parameter types are acceptable, either as a Type or as a bare
 * type name, and several attributes on one member act as alternatives. The static Check finds the
 * member for an enum value and passes if the parameter satisfies any one attribute, or if there
 * are none. Each attribute tests by Type when one was given and otherwise compares the short type
 * name, where an empty name also accepts a null parameter.
 */
using System;
using System.Reflection;

namespace Jalderia.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public sealed class JalderiaRuleParameterTypeAttribute : Attribute
    {
        private readonly Type _parameterType;
        private readonly String _typeName;

        public JalderiaRuleParameterTypeAttribute()
        {
        }

        public JalderiaRuleParameterTypeAttribute(Type parameterType)
        {
            _parameterType = parameterType;
        }

        public JalderiaRuleParameterTypeAttribute(String typeName)
        {
            _typeName = typeName;
        }
        
        public Type ParameterType
        {
            get { return _parameterType; }
        }

        public String TypeName
        {
            get { return _typeName; }
        }

        //Could be called only for attributes on enums
        public static Boolean Check(Object type, Object parameter)
        {
            // The member is looked up by the value's name, so a combined or undefined enum value
            // finds no member and indexing the empty array throws.
            Type tt = type.GetType();
            String s = type.ToString();
            MemberInfo[] memberInfo = tt.GetMember(s);
            Object[] attributes = memberInfo[0].GetCustomAttributes(typeof(JalderiaRuleParameterTypeAttribute), false);

            //No attributes to validate. Allow any type.
            Boolean validationResult = true;
            if (attributes.Length > 0)
            {
                validationResult = false;
                foreach (JalderiaRuleParameterTypeAttribute attribute in attributes)
                {
                    if (attribute.Check(parameter))
                    {
                        validationResult = true;
                        break;
                    }
                }
            }
            return validationResult;
        }

        private Boolean Check(Object parameter)
        {
            // An attribute built with a null Type, or with no arguments, falls back to the name
            // test.
            if (_parameterType != null)
                return this.CheckForType(parameter);

            return this.CheckForName(parameter);
        }

        private Boolean CheckForType(Object parameter)
        {
            if (parameter == null)
                return false;
            // Accepts the exact type or any subclass or implementer, so typeof(object) accepts
            // every non-null parameter; null is always rejected.
            return parameter.GetType() == _parameterType || _parameterType.IsInstanceOfType(parameter);
        }

        private Boolean CheckForName(Object parameter)
        {
            // A null parameter passes only for the parameterless form or an empty name; otherwise
            // the short Name must match exactly without namespace, so "String" matches a string
            // but "System.String" does not.
            if (parameter == null)
                return String.IsNullOrEmpty(_typeName);
            return parameter.GetType().Name == _typeName;
        }
    }
}
