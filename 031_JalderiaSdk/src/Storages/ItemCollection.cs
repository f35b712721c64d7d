/*
 * Keeps the in-memory list of a session's items in step with the storage catalog. Refresh pulls
 * the session's item records from storage and merges them by id. It updates existing Item objects
 * in place, adds new ones and drops those no longer stored. Remove deletes an item from storage
 * first and only then from the list. Clear runs Remove over a snapshot of the list. Add is not
 * supported, so items enter the collection only through Refresh.
 */
using System;
using System.Diagnostics;
using System.Linq;

using Jalderia.Base.Tracing;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Represents item collection.
    /// </summary>
    public sealed class ItemCollection : InfrastructureCollection<Item>
    {
        #region Fields

        /// <summary>
        /// The session whose items this collection lists. Its catalog and id select the records in
        /// storage.
        /// </summary>
        private readonly Session session;

        #endregion

        /// <summary>
        /// The base collection is tied to the session's infrastructure object.
        /// </summary>
        internal ItemCollection(Session session)
            : base(session.Infrastructure)
        {
            this.session = session;
        }

        #region Public Properties

        /// <summary>
        /// Gets the session the collection belongs to.
        /// </summary>
        public Session Session
        {
            get
            {
                lock (Latch)
                {
                    return this.session;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method is not supported. Use the appropriate policy instead.
        /// </summary>
        /// <exception cref="NotSupportedException">Always.</exception>
        public override void Add(Item item)
        {
            throw new NotSupportedException("Method is not supported. Use the appropriate policy instead.");
        }

        /// <summary>
        /// Clears the items.
        /// </summary>
        public override void Clear()
        {
            // The loop walks a snapshot, because Remove changes List. An exception for one item is
            // swallowed so that the remaining items are still attempted.
            foreach (Item item in List.ToList())
            {
                try
                {
                    lock (Latch)
                    {
                        Remove(item);
                    }
                }
                catch
                {
                }
            }

            // Empties the list even of items whose storage deletion threw in the loop above.
            List.Clear();
        }

        /// <summary>
        /// Refreshes the item collection.
        /// </summary>
        public override void Refresh()
        {
            lock (Latch)
            {
                var itemInfos =
                    ((IJalderiaDataItemManager)Session.Catalog.Storage.JalderiaStorage).EnumSessionItems(Session.Catalog.Id, Session.Id);
                foreach (var itemInfo in itemInfos)
                {
                    // A matching id keeps the existing Item object and swaps in its record, so
                    // references held by callers stay valid. For example, if the list holds A and
                    // B and storage returns B and C, then B is updated, C is added and A is
                    // removed below.
                    if (List.Any(i => i.Id == itemInfo.id))
                    {
                        List.First(i => i.Id == itemInfo.id).ItemInfo = itemInfo;
                    }
                    else
                    {
                        List.Add(new Item(Session) { ItemInfo = itemInfo });
                    }
                }
                // Remove all collection objects which have been removed from storage.
                var deleted = from item in List where itemInfos.All(i => i.id != item.Id) select item;
                // The deleted query is lazy. ToList materializes it before List is modified, so
                // the source is not changed while being enumerated.
                foreach (Item item in deleted.ToList())
                {
                    List.Remove(item);
                }
                Jalderia.Sdk.Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information, "item collection has been initialized, items count:{0}", List.Count);
            }
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">Item that must be removed.</param>
        /// <exception cref="ArgumentNullException">The specified item is <b>null</b>.</exception>
        public override bool Remove(Item item)
        {
            try
            {
                // A null argument is thrown inside the try block. The catch skips tracing because
                // there is no id to log, then rethrows.
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }

                ((IJalderiaDataItemManager)Session.Catalog.Storage.JalderiaStorage).DeleteItem(Session.Catalog.Id, item.Id);
                Jalderia.Sdk.Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information, "item has been removed from catalog {0}, item id:{1}",
                    Session.Catalog.Name, item.Id);

                // Reached only after storage deletion succeeded. If DeleteItem throws, the item
                // stays in the list.
                lock (Latch)
                {
                    // Returns false when the item was not in the list, even though it has already
                    // been deleted from storage.
                    return List.Remove(item);
                }
            }
            catch (Exception ex)
            {
                if (item != null)
                {
                    Jalderia.Sdk.Infrastructure.TraceSource.TraceException(
                        TraceEventType.Error, ex,
                        "cannot remove the item from infrastructure, catalog name:{0}, item id:{1}",
                        Session.Catalog.Name, item.Id);
                }
                throw;
            }
        }

        #endregion
    }
}
