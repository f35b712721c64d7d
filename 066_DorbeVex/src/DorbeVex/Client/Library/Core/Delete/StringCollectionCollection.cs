/*
 * Keeps an ordered, index-addressable list of StringCollection objects on top of CollectionBase.
 * Its OnValidate hook runs on adds, inserts, index sets and removes, and throws ArgumentException
 * for any other value, null included.
 */
using System.Collections;
using System.Collections.Specialized;

namespace DorbeVex.Client.Library.Core.Delete
{
    public class StringCollectionCollection : CollectionBase
    {
        public StringCollection this[int index]
        {
            get { return (StringCollection)List[index]; }
            set { List[index] = value; }
        }

        public int Add(StringCollection value)
        {
            return (List.Add(value));
        }

        /// <summary>
        /// StringCollection equality is by reference, so a different collection holding the same
        /// strings is not found and -1 comes back.
        /// </summary>
        public int IndexOf(StringCollection value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, StringCollection value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// CollectionBase throws ArgumentException when the value is not in the list.
        /// </summary>
        public void Remove(StringCollection value)
        {
            List.Remove(value);
        }

        public bool Contains(StringCollection value)
        {
            // If value is not of type StringCollection, this will return false.
            return (List.Contains(value));
        }

        protected override void OnInsert(int index, object value)
        {
        }

        protected override void OnRemove(int index, object value)
        {
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
        }

        protected override void OnValidate(object value)
        {
            if (!(value is StringCollection))
            {
                throw new System.ArgumentException("value must be of type BaseCondition.", "value");
            }
        }
    }
}
