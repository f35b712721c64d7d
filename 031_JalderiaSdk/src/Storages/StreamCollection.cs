/*
 * Keeps a local list of the streams stored for one item in step with storage. Refresh fetches the
 * item's streams and matches them by id: it updates known entries, adds new Stream objects and
 * drops entries storage no longer reports. Add is refused. Remove deletes from storage before
 * touching the list, and Clear runs Remove over a copy of the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    public sealed class StreamCollection : InfrastructureCollection<Stream>
    {
        private readonly Item item;

        internal StreamCollection(Item item) : base(item.Infrastructure) { this.item = item; }

        public Item Item
        {
            get
            {
                lock (Latch)
                {
                    return item;
                }
            }
        }

        public override void Add(Stream stream)
        {
            throw new NotSupportedException("Method is not supported. Use the appropriate policy instead.");
        }

        public override void Clear()
        {
            // Iterates a copy because Remove takes entries out of List during the loop.
            foreach (var stream in this.List.ToList())
            {
                try
                {
                    lock (Latch)
                    {
                        Remove(stream);
                    }
                }
                catch
                {
                }
            }
            // Empties the local list even for entries whose storage deletion failed.
            this.List.Clear();
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                var streamInfos = ((IJalderiaDataStreamManager)Item.Session.Catalog.Storage.JalderiaStorage).EnumStreams(Item.Catalog.Id, Item.Id);
                foreach (var streamInfo in streamInfos)
                {
                    // Reconciles by id. Example: storage reports A and B while the list holds B
                    // and C. B gets its info replaced, A is added as a new Stream, and C is
                    // removed below.
                    if (List.Any(s => s.Id == streamInfo.id))
                        List.First(s => s.Id == streamInfo.id).StreamInfo = streamInfo;
                    else
                        List.Add(new Stream(Item) { StreamInfo = streamInfo });
                }

                // Any local entry whose id is absent from the fetched infos is obsolete.
                var obsolete = List.Where(el => streamInfos.All(s => s.id != el.Id)).ToList();
                foreach (var stream in obsolete) List.Remove(stream);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "item collection has been initialized, items count:{0}", List.Count);
            }
        }

        public override Boolean Remove(Stream stream)
        {
            try
            {
                // The null check sits inside the try, so the catch sees stream as null and skips
                // tracing before rethrowing.
                if (stream == null)
                    throw new ArgumentNullException("stream");
                ((IJalderiaDataStreamManager)Item.Catalog.Storage.JalderiaStorage).DeleteStream(Item.Catalog.Id, stream.Id);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "stream has been removed from catalog {0}, stream id:{1}", Item.Catalog.Name, stream.Id);
                // Runs only after DeleteStream succeeds. If storage throws, the list is left
                // unchanged and the exception propagates.
                lock (Latch)
                    return List.Remove(stream);
            }
            catch (Exception e)
            {
                if (stream != null) Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove the stream from infrastructure, catalog name:{0}, stream id:{1}", Item.Catalog.Name, stream.Id);
                throw;
            }
        }
    }
}
