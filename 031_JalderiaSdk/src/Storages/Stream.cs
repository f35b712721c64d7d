/*
 * Represents one stored data stream that belongs to an item. Every property reads a cached
 * JalderiaDataStreamInfo snapshot while holding the shared sync lock. The snapshot is assigned
 * through StreamInfo by whoever creates the stream, such as StreamCollection.Refresh, or reloaded
 * by Refresh from the storage's stream manager using the catalog id and the stream id. Values
 * therefore reflect the last snapshot assigned, not live storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.ObjectModel;

namespace Jalderia.Sdk.Storages
{
    public sealed class Stream : CatalogObject
    {
        /// <summary>
        /// Owning item; Item and Session are read through it, and the base constructor takes its
        /// catalog.
        /// </summary>
        private readonly Item item;
        /// <summary>
        /// Replaced as a whole by the StreamInfo setter and by Refresh; nothing in this class
        /// changes its fields one by one.
        /// </summary>
        private JalderiaDataStreamInfo streamInfo;

        internal Stream(Item item)
            : base(item.Catalog)
        {
            this.item = item;
        }

        public override DateTime? CompletionTime
        {
            get
            {
                lock (sync)
                {
                    // IsCompleted takes the same lock again. This works because C# lock is
                    // re-entrant on one thread. The stored completion time is hidden (null) until
                    // the stream is marked completed.
                    return IsCompleted ? streamInfo.completionTime : (DateTime?)null;
                }
            }
        }

        public override DateTime CreationTime
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.creationTime;
                }
            }
        }

        public IEnumerable<String> FilePathNames
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.FilePathNames;
                }
            }
        }

        public override Guid Id
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.id;
                }
            }
        }

        public override Boolean IsArchived
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.archived;
                }
            }
        }

        public override Boolean IsCompleted
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.completed;
                }
            }
        }

        public Item Item
        {
            get
            {
                lock (sync)
                {
                    return item;
                }
            }
        }

        public String MetadataPathname
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.MetadataPathName;
                }
            }
        }

        public String Name
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.name;
                }
            }
        }

        public Session Session
        {
            get
            {
                lock (sync)
                {
                    return item.Session;
                }
            }
        }

        public override Int64 Size
        {
            get
            {
                lock (sync)
                {
                    return streamInfo.Size;
                }
            }
        }

        internal JalderiaDataStreamInfo StreamInfo
        {
            get
            {
                lock (sync)
                {
                    return this.streamInfo;
                }
            }

            set
            {
                lock (sync)
                {
                    this.streamInfo = value;
                }
            }
        }

        public override void Refresh()
        {
            JalderiaDataStreamInfo info;
            // The whole reload runs under sync, so readers never see a half-replaced snapshot.
            lock (sync)
            {
                // The query carries only the current id, read through Id under the re-entrant
                // lock. GetStream fills in the rest by ref.
                info = new JalderiaDataStreamInfo
                {
                    id = Id
                };
                // False means storage has no stream with this id. The exception is thrown before
                // the assignment below, so the previous snapshot stays in place.
                if (!((IJalderiaDataStreamManager)Catalog.Storage.JalderiaStorage).GetStream(Catalog.Id, ref info))
                    throw new InvalidOperationException(String.Format("Cannot read item data, object is not found, catalog name:{0}, stream id:{1}", Catalog.Name, Id));
                StreamInfo = info;
            }
        }
    }
}
