using System;
using System.Collections;
using System.Runtime.Serialization;

namespace Jalderia.ObjectModel.Licensing
{
    /// <summary>
    /// Hashtable of license restrictions.
    /// </summary>
    [Serializable]
    public class XMLSerializableHashtable : Hashtable
    {
        public XMLSerializableHashtable()
        {
        }

        protected XMLSerializableHashtable(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
