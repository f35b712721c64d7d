using System;

namespace Jalderia.ObjectModel.DataStorage.DiskPool
{
    /// <summary>
    /// A disk of a disk pool, addressed by the Guid assigned to it when added.
    /// </summary>
    [Serializable]
    public class Disk
    {
        public Guid Id { get; set; }
    }
}
