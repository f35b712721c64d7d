/*
 * A folder entry that serializes itself: it stores its tag dictionary as a list of key-value pairs
 * and rebuilds the dictionary on read.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaLocationFolderInfo : ISerializable
    {
        public string name;
        public string text;
        public IDictionary<string, Object> tag;
        public bool addressable;
        public int folderCount;

        #region ISerializable Members

        /// <summary>
        /// Reads the four scalar fields by exact key, then turns the pair list back into a
        /// Dictionary. A null list gives a null tag.
        /// </summary>
        internal JalderiaLocationFolderInfo(SerializationInfo info, StreamingContext context)
        {
            this.folderCount = info.GetInt32("folderCount");
            this.addressable = info.GetBoolean("addressable");
            this.text = info.GetString("text");
            this.name = info.GetString("name");

            List<KeyValuePair<string, object>> tagInternal = (List<KeyValuePair<string, object>>)info.GetValue("tagInternal", typeof(List<KeyValuePair<string, object>>));
            this.tag = tagInternal != null ? tagInternal.ToDictionary(key => key.Key, key => key.Value) : null;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("folderCount", this.folderCount);
            info.AddValue("addressable", this.addressable);
            info.AddValue("text", this.text);
            info.AddValue("name", this.name);
            
            // A list is always written, even an empty one, so a null tag comes back as an empty
            // dictionary rather than null. Whatever IDictionary class tag used, it is read back as
            // a Dictionary<string, object>.
            List<KeyValuePair<string, object>> tagInternal = new List<KeyValuePair<string, object>>();
            if (tag != null)
            {
                foreach (var key in tag.Keys)
                {
                    tagInternal.Add(new KeyValuePair<string, object>(key, tag[key]));
                }
            }
            info.AddValue("tagInternal", tagInternal, typeof(List<KeyValuePair<string, object>>));
        }

        #endregion
    }
}
