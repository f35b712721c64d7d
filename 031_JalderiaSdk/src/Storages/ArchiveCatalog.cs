/*
 * Holds data describing an archived copy of a catalog. The setters are internal, so only SDK code
 * fills it, as Catalog does when mapping its archive list.
 */
using System;
using Jalderia.Base.Storage;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    public class ArchiveCatalog
    {
        public Guid SourceCatalogId { get; internal set; }

        public LineageStorage ArchiveStorage { get; internal set; }

        public Guid ArchiveCatalogId { get; internal set; }

        public ArchiveCatalogState State { get; internal set; }

        public Exception Error { get; internal set; }

        public Guid TaskId { get; internal set; }

        public DateTime ModificationTime { get; internal set; }

    }
}
