/*
 * Serializable description of a searchable field: its numeric id, name, value type, role, search
 * operator and column. Equality and hashing use fieldId alone, so two entries with the same id but
 * different names or types count as equal. SearchType gives the element type for arrays and for
 * generic types that implement IList.
 */
using System;
using System.Collections;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaSearchFieldInfo
    {
        /// <summary>
        /// Each access builds a new value with id 0, Unknown role and type object; all other fields
        /// keep their defaults.
        /// </summary>
        public static JalderiaSearchFieldInfo UnknownField
        {
            get
            {
                return new JalderiaSearchFieldInfo
                    {
                       fieldId = 0, 
                       role = JalderiaSearchFieldRole.Unknown, 
                       type = typeof(object)
                    };
            }
        }

        /// <summary>
        /// True only for enum types marked with FlagsAttribute; a null type throws.
        /// </summary>
        public Boolean FieldTypeIsEnumFlag
        {
            get
            {
                if (type.IsEnum) // If type is an enum then put its flags also
                {
                    Object[] attributes = type.GetCustomAttributes(typeof(FlagsAttribute), false);
                    if (null != attributes && attributes.Length > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public long fieldId;
        public String name;
        public Type type;
        public JalderiaSearchFieldRole role;
        public DateTime creationTime;
        public DateTime modificationTime;
        public Base.SearchFilterOperator searchOperation;
        public String columnName;
        
        public override bool Equals( Object obj )
        {
            if( obj == null )
                return false;
            if( obj.GetType() != this.GetType() )
                return false;
            JalderiaSearchFieldInfo fieldinfo = (JalderiaSearchFieldInfo)obj;
            if( fieldId == fieldinfo.fieldId )
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return fieldId.GetHashCode();
        }
    
        public Type		SearchType
		{
			get
			{
				if (type.IsArray)
				{
					return type.GetElementType();
				}

                // The interface is found by its full name; a generic type implementing IList gives
                // its first type argument, so List<int> gives int.
                if ((type.GetInterface(typeof(IList).ToString()) != null) && (type.IsGenericType))
                {
                    return type.GetGenericArguments()[0];
                }

				return type;
			}
		}
    }
}
