/*
 * Serializable directory domain entry with the same extra fields as a container, plus an
 * Exception; HasException is true exactly when that Exception is non-null.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public class Domain : AdItemBase
    {
        public AdObjectClass ObjectClass { get; set; }

        public string SchemaClassName { get; set; }

        public bool Empty { get; set; }

        public Exception Exception { get; set; }

        public bool HasException
        {
            get { return Exception != null; }
        }
    }
}
