/*
 * Builds descriptions of report types from attributes placed on enum members. Each
 * JalderiaReportType value names a field enum through JalderiaFieldTypeAttribute. Each member of
 * that field enum becomes a JalderiaSearchFieldInfo whose display name, referenced type and filter
 * operator come from the attribute classes here. JalderiaReportAttributes is the entry point: it
 * returns a default for non-enum types and otherwise delegates to the static lookup on each
 * attribute class, which falls back to its own default when the member or attribute is absent.
 * ReportParameters carries a chosen report type, template and format, with a filter that is kept
 * non-null after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    #region JALDERIA Report types and parameters

    [Serializable]
    public struct JalderiaReportTypeParameters
    {
        public JalderiaReportType reportType;
        public string name;
        public JalderiaSearchFieldInfo[] fields;

        /// <summary>
        /// Returns a default struct (null name and fields) for Unknown. Otherwise the report type's
        /// own enum member supplies the display name and, through its field-type attribute, the
        /// enum whose members become the search fields.
        /// </summary>
        public static JalderiaReportTypeParameters GetReportTypeParameters(JalderiaReportType reportType)
        {
            var paramsStruct = new JalderiaReportTypeParameters();
            if(JalderiaReportType.Unknown == reportType)
                return paramsStruct;
            
            paramsStruct.reportType = reportType;
            paramsStruct.name = JalderiaReportAttributes.GetPropertyName(reportType);
            
            // fieldType is typeof(Object) when the report type member carries no
            // JalderiaFieldTypeAttribute.
            var fieldType = JalderiaReportAttributes.GetFieldType(reportType);
            var enumValues = ReflectionHelper.GetEnumValues(fieldType);
            var fieldsList = new List<JalderiaSearchFieldInfo>(enumValues.Length);
            

            foreach (object fieldObj in enumValues)
            {
                var field = new JalderiaSearchFieldInfo();
                // fieldId is the member's numeric value widened to long, and columnName is its
                // identifier; a member declared as Size = 3 gives 3 and "Size".
                field.fieldId = Convert.ToInt64(fieldObj);
                field.columnName = fieldObj.ToString();
                field.name = JalderiaReportAttributes.GetPropertyName(fieldType, fieldObj);
                field.type = JalderiaReportAttributes.GetFieldType(fieldType, fieldObj);
                field.searchOperation = JalderiaReportAttributes.GetSearchOperation(fieldType, fieldObj);

                // A field is marked Sortable exactly when it has a filter operator attribute, so
                // being filterable is what makes a field sortable here.
                if (SearchFilterOperator.Unknown != field.searchOperation)
                    field.role = JalderiaSearchFieldRole.Sortable;
                else
                    field.role = JalderiaSearchFieldRole.Unknown;

                fieldsList.Add(field);
            }

            paramsStruct.fields = fieldsList.ToArray();
            return paramsStruct;
        }

        /// <summary>
        /// Lists parameters for each JalderiaReportType value except Unknown, in the order
        /// GetEnumValues returns them, with one GetReportTypeParameters call per type.
        /// </summary>
        public static JalderiaReportTypeParameters[] GetReportTypes()
        {
            var types = (JalderiaReportType[]) ReflectionHelper.GetEnumValues(typeof (JalderiaReportType));
            var list = new List<JalderiaReportTypeParameters>(types.Length);
            foreach(var reportType in types)
            {
                //Skip JalderiaReportType.Unknown
                if (reportType == JalderiaReportType.Unknown)
                    continue;
                
                JalderiaReportTypeParameters typeParams = GetReportTypeParameters(reportType);
                list.Add(typeParams);
            }
            return list.ToArray();
        }
    }

    #endregion

    #region JALDERIA Report attributes

    public static class JalderiaReportAttributes
    {
        /// <summary>
        /// Check if report field has reference to another object and return it's type.
        /// </summary>
        /// <returns>Type of referenced object. <see cref="Type.IsEnum"/> == <b>true</b> </returns>
        public static Type GetFieldType(Type objType, object value)
        {
            // A non-enum type yields null here, whereas an enum member without the attribute
            // yields typeof(Object) from the lookup, so callers can tell the two cases apart.
            if (!objType.IsEnum) return null;
            return JalderiaFieldTypeAttribute.GetFieldType<JalderiaFieldTypeAttribute>(objType, value);
        }

        /// <summary>
        /// Check if report field has reference to another object and return it's type.
        /// </summary>
        /// <returns>Type of referenced object. <see cref="Type.IsEnum"/> == <b>true</b> </returns>
        public static Type GetFieldType<T>(T value) where T : struct
        {
            return GetFieldType(typeof(T), value);
        }

        /// <summary>
        /// Get text representation for JalderiaReportType object.
        /// </summary>
        public static string GetPropertyName(Type objType, object value)
        {
            // As with GetFieldType, null means objType is not an enum; an enum member without a
            // name attribute falls back to its own text.
            if (!objType.IsEnum) return null;
            return JalderiaPropertyNameAttribute.GetPropertyName(objType, value);
        }

        /// <summary>
        /// Get text representation for JalderiaReportType object.
        /// </summary>
        public static string GetPropertyName<T>(T value) where T : struct
        {
            return GetPropertyName(typeof(T), value);
        }

        public static SearchFilterOperator GetSearchOperation(Type objType, object value)
        {
            if (!objType.IsEnum) return SearchFilterOperator.Unknown;
            return JalderiaReportFilterOperatorAttribute.GetSearchOperation(objType, value);
        }

        public static SearchFilterOperator GetSearchOperation<T>(T value) where T : struct
        {
            return GetSearchOperation(typeof(T), value);
        }
    }

    #endregion

    #region JALDERIA Report enums

    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class JalderiaReportFileFormatAccessibility : Attribute
    {
        public bool access;

        public JalderiaReportFileFormatAccessibility(bool access)
        {
            this.access = access;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class JalderiaFieldTypeAttribute : Attribute
    {
        public Type type { get; private set; }

        public JalderiaFieldTypeAttribute(Type type)
        {
            this.type = type;
        }

        /// <summary>
        /// The method is generic over the attribute type so a subclass of
        /// JalderiaFieldTypeAttribute can be looked up instead. The member is located by the name
        /// that value.ToString() produces, and inherit is passed as false.
        /// </summary>
        public static Type GetFieldType<T>(Type enumType, object value)
            where T : JalderiaFieldTypeAttribute
        {
            // A value with no named member, such as one cast from 99, prints as "99", finds no
            // member and falls through to the default.
            var members = ReflectionHelper.GetMemberByName(enumType, value.ToString());
            if (members != null && members.Length > 0)
            {
                var attr = Attribute.GetCustomAttribute(members[0], typeof(T), false) as T;
                if (attr != null)
                {
                    return attr.type;
                }
            }
            return typeof(Object);
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class JalderiaPropertyNameAttribute : Attribute
    {
        public string name { get; private set; }

        public JalderiaPropertyNameAttribute(string name)
        {
            this.name = name;
        }

        public static string GetPropertyName(Type enumType, object value)
        {
            var members = ReflectionHelper.GetMemberByName(enumType, value.ToString());
            if (members != null && members.Length > 0)
            {
                var attr = Attribute.GetCustomAttribute(members[0], typeof(JalderiaPropertyNameAttribute))
                                            as JalderiaPropertyNameAttribute;
                if (attr != null)
                {
                    return attr.name;
                }
            }
            // Without a display-name attribute, the member's identifier text is used as its name.
            return value.ToString();
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public class JalderiaReportFilterOperatorAttribute : Attribute
    {
        public SearchFilterOperator operation { get; private set; }

        public JalderiaReportFilterOperatorAttribute(SearchFilterOperator operation)
        {
            this.operation = operation;
        }

        public static SearchFilterOperator GetSearchOperation(Type enumType, object value)
        {
            var members = ReflectionHelper.GetMemberByName(enumType, value.ToString());
            if (members != null && members.Length > 0)
            {
                var attr = Attribute.GetCustomAttribute(members[0], typeof(JalderiaReportFilterOperatorAttribute)) as JalderiaReportFilterOperatorAttribute;
                if (attr != null)
                {
                    return attr.operation;
                }
            }
            // Unknown is the default here, and GetReportTypeParameters treats it as not sortable.
            return SearchFilterOperator.Unknown;
        }
    }
    #endregion

    [Serializable]
    public class ReportParameters
    {
        public JalderiaReportType reportType;
        public byte[] template;
        public JalderiaReportFileFormat fileFormat;
        /// <summary>
        /// Starts as SearchFilter.Empty, so a newly constructed instance never holds a null filter.
        /// </summary>
        public SearchFilter filter = SearchFilter.Empty;

        /// <summary>
        /// Formatter deserialization does not run field initializers, so this hook is what restores
        /// Empty when the stream carried no filter.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(
                System.Runtime.Serialization.StreamingContext context)
        {
            //Internal filter can't be null
            if (null == filter)
                filter = SearchFilter.Empty;
        }
    }
}
