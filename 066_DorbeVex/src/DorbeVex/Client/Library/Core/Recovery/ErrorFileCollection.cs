using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Pairs a file name with the error message reported for it; both are set once in the
    /// constructor and never change.
    /// </summary>
    public class ErrorFile
    {
        private readonly string _errorMessage;
        private readonly string _fileName;

        public ErrorFile(string fileName, string errorMessage)
        {
            _fileName = fileName;
            _errorMessage = errorMessage;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
    }

    /// <summary>
    /// A list of ErrorFile entries built on CollectionBase. The typed members forward to the inner
    /// List, and the overridden hooks reject any value whose runtime type is not exactly ErrorFile.
    /// </summary>
    public class ErrorFileCollection : CollectionBase
    {
        public ErrorFile this[int index]
        {
            get { return (ErrorFile)List[index]; }
            set { List[index] = value; }
        }
        public int Add(ErrorFile value)
        {
            return List.Add(value);
        }

        public int IndexOf(ErrorFile value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, ErrorFile value)
        {
            List.Insert(index, value);
        }

        public void Remove(ErrorFile value)
        {
            List.Remove(value);
        }

        public bool Contains(ErrorFile value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// The check compares exact types, so an instance of a class derived from ErrorFile is
        /// rejected as well.
        /// </summary>
        protected override void OnInsert(int index, Object value)
        {
            if (value.GetType() != typeof(ErrorFile))
            {
                throw new ArgumentException("value must be of type ErrorFile.", "value");
            }
        }
        protected override void OnRemove(int index, Object value)
        {
            if (value.GetType() != typeof(ErrorFile))
            {
                throw new ArgumentException("value must be of type ErrorFile.", "value");
            }
        }

        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (newValue.GetType() != typeof(ErrorFile))
            {
                throw new ArgumentException("newValue must be of type ErrorFile.", "newValue");
            }
        }
        /// <summary>
        /// CollectionBase runs this hook before inserts, removals and sets as well as the specific
        /// hooks above, so wrong-typed values are refused before the inner list changes.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (value.GetType() != typeof(ErrorFile))
            {
                throw new ArgumentException("value must be of type ErrorFile.");
            }
        }
    }
}
