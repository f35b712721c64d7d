/*
 * A serializable record tying a session Guid to a storage Guid, a catalog Guid and an NFS path,
 * all of them freely settable.
 */
using System;

namespace Jalderia.ObjectModel.NfsServer
{
    [Serializable]
    public class NfsServerSessionInfo
    {
        public Guid SessionId { get; set; }
        public Guid StorageId { get; set; }
        public Guid CatalogId { get; set; }
        public string NfsPath { get; set; }
    }

}
