/*
 * Copies a JalderiaDataItemInfo into a serializable struct for event data and gives it one-line
 * text forms. The path array is held by reference, not copied.
 */
using System;
using System.Text;
using Jalderia.Base.Storage;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaEventDataItemInfo : IFormattable
    {
        public Guid id;
        public Guid sessionId;
        public DataItemType type;
        public string name;
        public string[] path;
        public bool completed;

        public JalderiaEventDataItemInfo(JalderiaDataItemInfo itemInfo)
        {
            this.id = itemInfo.id;
            this.sessionId = itemInfo.sessionId;
            this.type = itemInfo.type;
            this.name = itemInfo.name;
            this.path = itemInfo.path;
            this.completed = itemInfo.completed;
        }

        /// <summary>
        /// Null or empty input gives an empty string. Otherwise each segment is put in double
        /// quotes and the segments are joined with '/', so {"a","b"} gives "a"/"b".
        /// </summary>
        public static string PathToString(string[] path)
        {
            var sb = new StringBuilder();
            if (path != null)
            {
                for (int i = 0; i < path.Length; ++i)
                {
                    if (i > 0)
                    {
                        sb.Append('/');
                    }
                    sb.AppendFormat("\"{0}\"", path[i]);
                }
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return string.Format("id={0}; sessionId={1}; type={2}; name={3}; path={4}; completed={5}", this.id, this.sessionId, this.type, this.name, PathToString(this.path), this.completed);
        }

        #region IFormattable Members

        /// <summary>
        /// The format argument is ignored. A null provider falls back to ToString(). Any other
        /// provider formats the same fields through string.Format with that provider, which can
        /// change how taskless values such as Guid and bool are rendered.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null)
            {
                return this.ToString();
            }
            else
            {
                return string.Format(formatProvider, "id={0}; sessionId={1}; type={2}; name={3}; path={4}; completed={5}", this.id, this.sessionId, this.type, this.name, PathToString(this.path), this.completed);
            }
        }

        #endregion
    }
}
