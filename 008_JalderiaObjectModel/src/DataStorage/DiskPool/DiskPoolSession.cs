/*
 * Serializable record tying a session id to a catalog id and a disk id.
 */
using System;

namespace Jalderia.ObjectModel.DataStorage.DiskPool
{
    [Serializable]
    public class DiskPoolSession
    {
        public Guid Id { get; set; }

        public Guid CatalogId { get; set; }

        public Guid DiskId { get; set; }
    }
}
