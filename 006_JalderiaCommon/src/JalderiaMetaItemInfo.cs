/*
 * Holds a search meta item as a type id plus a dictionary of values keyed by numeric field id,
 * with ids 1 to 4 holding name, text, container and hasSubitems, all set by the constructor.
 * SetFieldValue stores a value only when its runtime type equals the expected Type exactly, and
 * GetFieldValue casts it back, throwing when the id is absent or the stored value is not of the
 * requested type. The Fields property hands out the live dictionary, so entries added through it
 * do not pass through SetFieldValue.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Common
{
    [Serializable]
    public class JalderiaMetaItemInfo
    {
        /// <summary>
        /// Field id of the hasSubitems flag, and of the sub-items array that goes with it.
        /// </summary>
        public const long MI_FIELD_HAS_SUBITEMS = 4;
        public const long MI_FIELD_SUBITEMS = 5;

        private long typeId;
        private Dictionary<long, object> fields = new Dictionary<long, object>();

        #region Constructor
        /// <summary>
        /// Rejects the None type id, and because the strict SetFieldValue refuses null, a null name
        /// or text throws ArgumentNullException here too.
        /// </summary>
        public JalderiaMetaItemInfo(JalderiaMetaItemSearchTypeId typeId, string name, string text, bool container, bool hasSubitems)
        {
            if (JalderiaMetaItemSearchTypeId.None == typeId)
                throw new ArgumentOutOfRangeException("typeId");

            this.typeId = (long)typeId;
            SetFieldValue(1, typeof(string), name);
            SetFieldValue(2, typeof(string), text);
            SetFieldValue(3, typeof(bool), container);
            SetFieldValue(4, typeof(bool), hasSubitems);
        }
        #endregion

        #region Public properties
        public long TypeId
        {
            get { return typeId; }
        }

        public IDictionary<long, object> Fields
        {
            get { return fields; }
        }

        public string Name
        {
            get { return GetFieldValue<string>(1); }
        }

        public string Text
        {
            get { return GetFieldValue<string>(2); }
        }

        public bool Container
        {
            get { return GetFieldValue<bool>(3); }
        }

        public bool HasSubitems
        {
            get { return GetFieldValue<bool>(4); }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// A stored null passes the type check, so asking for a value type such as bool on a null
        /// entry throws NullReferenceException from the unboxing cast at the return.
        /// </summary>
        public fieldType GetFieldValue<fieldType>( long fieldId)
        {
            if (false == fields.ContainsKey(fieldId))
            {
                string message = string.Format( "Cannot find search field id = '{0}' for search type id = '{1}'", fieldId, typeId );
                throw new System.Exception(message);
            }
            // The is test accepts derived types and interfaces, looser than the exact type match
            // that SetFieldValue demands when storing.
            if (null != fields[fieldId] && false == (fields[fieldId] is fieldType))
            {
                string message = string.Format("type of search field id = '{0}' is not '{1}', search type id = '{2}'", fieldId, typeof(fieldType).Name, typeId);
                throw new System.Exception(message);
            }
            return (fieldType)fields[fieldId];
        }

        public void SetFieldValue(long fieldId, Type fieldType, object value)
        {
            if (null == value)
            {
                string message = string.Format("Value for search field id = '{0}' is null", fieldId);
                throw new ArgumentNullException(message);
            }

            // Type equality is exact: an int passed with typeof(long), or a derived class passed
            // with its base type, is rejected.
            if (false == (value.GetType() == fieldType))
            {
                string message = string.Format("Type of the search field value is '{0}', expected type is '{1}', field id = '{2}'", value.GetType(), fieldType, fieldId);
                throw new System.Exception(message);
            }

            // Setting an existing id overwrites it, so a later call can replace one of the
            // constructor's fields.
            if (fields.ContainsKey(fieldId))
                fields[fieldId] = value;
            else
                fields.Add(fieldId, value);
        }

        /// <summary>
        /// When allowNull is false the strict overload runs first, throwing on null or storing the
        /// value, and the check and store below then repeat on the same value; when allowNull is
        /// true a null value is stored as is.
        /// </summary>
        public void SetFieldValue(long fieldId, Type fieldType, object value, bool allowNull)
        {
            // If value of the field can't be null default validator will be called
            if (false == allowNull)
            {
                SetFieldValue(fieldId, fieldType, value);
            }

            // If value is not null validate it's type here
            if (null != value && false == (value.GetType() == fieldType))
            {
                string message = string.Format("Type of the search field value is '{0}', expected type is '{1}', field id = '{2}'", value.GetType(), fieldType, fieldId);
                throw new System.Exception(message);
            }

            if (fields.ContainsKey(fieldId))
                fields[fieldId] = value;
            else
                fields.Add(fieldId, value);
        }
        #endregion
    }
}
