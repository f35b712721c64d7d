/*
 * Keeps the Catalog objects of one Storage in step with the catalogs its catalog manager
 * enumerates, and deletes catalogs through that manager. Refresh matches catalogs by id, updates
 * existing objects in place, adds new ones and drops those that have vanished, so Catalog
 * references held by callers remain live. Add always throws NotSupportedException. Clear and
 * Remove delete each catalog from storage before changing the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    public sealed class CatalogCollection : InfrastructureCollection<Catalog>
    {
        private readonly Storage storage;

        internal CatalogCollection(Storage storage)
            : base(storage.Infrastructure)
        {
            this.storage = storage;
        }

        private delegate List<JalderiaDataCatalogInfo> AsyncEnumerateCatalogs();

        public Storage Storage
        {
            get
            {
                lock (Latch)
                {
                    return storage;
                }
            }
        }

        public override void Add(Catalog catalog)
        {
            throw new NotSupportedException("Method is not supported. Use the appropriate policy instead.");
        }

        public override void Clear()
        {
            lock (Latch)
            {
                // A copy is iterated so the loop does not depend on List while deletions run.
                foreach (var catalog in List.ToList())
                {
                    // A failed delete is swallowed so the remaining catalogs are still attempted.
                    // List is then cleared regardless, so a catalog that was not deleted reappears
                    // only on the next Refresh.
                    try
                    {
                        ((IJalderiaDataCatalogManager)this.Storage.JalderiaStorage).DeleteCatalog(catalog.Id);
                    }
                    catch
                    {
                    }
                }

                List.Clear();
            }
        }

        /// <summary>
        /// Reloads the catalogs of the storage. Existing Catalog objects are updated in place;
        /// catalogs gone from storage are dropped.
        /// </summary>
        public override void Refresh()
        {
            lock (Latch)
            {
                var catalogInfos = ((IJalderiaDataCatalogManager)this.Storage.JalderiaStorage).EnumCatalogs();
                foreach (var catalogInfo in catalogInfos)
                {
                    var catalog = List.FirstOrDefault(c => c.Id == catalogInfo.id);
                    if (catalog != null)
                    {
                        // Reusing the existing object keeps its identity for callers; the
                        // CatalogInfo setter also resets its cached sessions.
                        catalog.CatalogInfo = catalogInfo;
                    }
                    else
                    {
                        List.Add(new Catalog(storage) { CatalogInfo = catalogInfo });
                    }
                }
                // Catalogs whose id no longer appears in the enumeration are removed. ToList takes
                // a snapshot first, because List cannot change while it is being enumerated.
                foreach (var catalog in List.Where(c => catalogInfos.All(i => i.id != c.Id)).ToList())
                {
                    List.Remove(catalog);
                }
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "catalog collection has been initialized, catalogs count:{0}", List.Count);
            }
        }

        public override bool Remove(Catalog catalog)
        {
            try
            {
                // The null check sits inside the try, but the catch skips tracing for a null
                // catalog and only rethrows.
                if (catalog == null)
                    throw new ArgumentNullException("catalog");

                ((IJalderiaDataCatalogManager)this.Storage.JalderiaStorage).DeleteCatalog(catalog.Id);
                // The storage delete runs before the lock; if it throws, List is left unchanged.
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "catalog has been removed with name:{0}, id:{1}", catalog.Name, catalog.Id);

                lock (Latch)
                {
                    // This returns false if the catalog was not in List, even though it has
                    // already been deleted from storage.
                    return List.Remove(catalog);
                }
            }
            catch (Exception exception)
            {
                if (catalog != null)
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, exception, "cannot remove the catalog from infrastructure, name:{0}, id:{1}", catalog.Name, catalog.Id);
                throw;
            }
        }
    }
}
