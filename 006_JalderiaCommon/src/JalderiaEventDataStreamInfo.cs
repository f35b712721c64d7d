/*
 * Copies a JalderiaDataStreamInfo (its ids, name, stream type, container type and completion) into
 * a serializable struct for event data, with one-line text forms.
 */
using System;
using Jalderia.Base.Storage;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaEventDataStreamInfo : IFormattable
    {
        public Guid id;
        public Guid parentId;
        public Guid itemId;
        public string name;
        public DataStreamType type;
        public DataContainerType containerType;
        public bool completed;

        /// <summary>
        /// parentId and itemId are copied as they are, linking the stream to its parent and to its
        /// item.
        /// </summary>
        public JalderiaEventDataStreamInfo(JalderiaDataStreamInfo streamInfo)
        {
            this.id = streamInfo.id;
            this.parentId = streamInfo.parentId;
            this.itemId = streamInfo.itemId;
            this.name = streamInfo.name;
            this.type = streamInfo.type;
            this.containerType = streamInfo.containerType;
            this.completed = streamInfo.completed;
        }

        public override string ToString()
        {
            return string.Format("id={0}; parentId={1}; itemId={2}; name={3}; type={4}; container={5}; completed={6}", this.id, this.parentId, this.itemId, this.name, this.type, this.containerType, this.completed);
        }

        #region IFormattable Members

        /// <summary>
        /// The format argument is ignored. A null provider returns ToString(). Otherwise the text
        /// is built with string.Format using the given provider.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null)
            {
                return this.ToString();
            }
            else
            {
                return string.Format(formatProvider, "id={0}; parentId={1}; itemId={2}; name={3}; type={4}; completed={5}", this.id, this.parentId, this.itemId, this.name, this.type, this.completed);
            }
        }

        #endregion
    }
}
