/*
 * Keeps the local list of notification collectors in step with the directory's collector records.
 * Public Add, Remove and Clear change the directory as well as the list. Refresh reloads the whole
 * list from the directory, while AddInternal and RemoveInternal change only the list.
 * CreateCollector turns records into typed objects, and Latch guards list changes. Add, Clear,
 * Remove, AddInternal and RemoveInternal raise collection change events; Refresh does not.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory;
using P = Jalderia.ObjectModel.Notifications;

namespace Jalderia.Sdk.Notifications
{
    public class NotificationCollectorCollection : InfrastructureCollection<NotificationCollector>
    {
        public NotificationCollectorCollection(Infrastructure infrastructure) : base(infrastructure)
        {
        }

        public override void Add(NotificationCollector collector)
        {
            try
            {
                lock (Latch)
                {
                    // The item is listed only after the server add, so a failed add leaves the
                    // list as the directory holds it.
                    collector.Add();

                    List.Add(collector);

                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "new collector has been added to the infrastructure, collector host:{0}, type:{1}",
                        collector.Host, collector.CollectorType
                    );
                }

                // The event is raised after the lock is released, so handlers run outside Latch.
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, collector));
            }
            catch (Exception e)
            {
                // The collector's own Add has already traced a failed server add, so that failure
                // is logged twice before the rethrow.
                Infrastructure.TraceSource.TraceException(
                    TraceEventType.Error,
                    e,
                    "cannot add collector to the infrastructure, collector host:{0}, type:{1}",
                    collector.Host, collector.CollectorType
                );

                throw;
            }
        }

        public override void Clear()
        {
            lock (Latch)
            {
                // ToList takes a snapshot so the deletes do not enumerate the list directly; each
                // delete result is ignored and the list is emptied regardless.
                List.ToList().ForEach(l => Infrastructure.NotificationCollectorManager.DeleteCollector(l.CollectorId));
                List.Clear();
            }

            // A Reset event carries no items, so listeners must re-read the collection.
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public override bool Remove(NotificationCollector collector)
        {
            try
            {
                lock (Latch)
                {
                    var result = true;

                    // result becomes false only when the list removal throws; in that case no
                    // Remove event is raised, but the directory delete still runs.
                    try
                    {
                        List.Remove(collector);
                    }
                    catch
                    {
                        result = false;
                    }

                    if (result)
                    {
                        NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, collector));
                    }

                    // The directory delete runs whether or not the item was listed; a false return
                    // is traced as a warning and passed on to the caller.
                    if (!Infrastructure.NotificationCollectorManager.DeleteCollector(collector.CollectorId))
                    {
                        Infrastructure.TraceSource.TraceMessage(
                            TraceEventType.Warning,
                            "cannot remove collector host:{0}, type:{1}",
                            collector.Host, collector.CollectorType
                        );

                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(
                    TraceEventType.Error,
                    e,
                    "cannot remove collector host:{0}, type:{1}",
                    collector.Host, collector.CollectorType
                );

                throw;
            }
        }

        /// <summary>
        /// Merges the directory's records into the list by CollectorId. With local ids A and B and
        /// directory ids B and C, B is re-read through its own Refresh, C is created and added, and
        /// A is removed.
        /// </summary>
        public override void Refresh()
        {
            lock (Latch)
            {
                var jalderiaCollectors = Infrastructure.NotificationCollectorManager.EnumCollectors().ToList();

                foreach (var jalderiaCollector in jalderiaCollectors)
                {
                    // A typed object is built for every record, even ones already listed, so a
                    // record of an unsupported type makes the whole refresh throw partway through.
                    var collector = CreateCollector(jalderiaCollector);

                    if (List.Any(c => c.CollectorId == jalderiaCollector.CollectorId))
                    {
                        // The existing object is kept, so references held elsewhere stay valid;
                        // the object just built for it is dropped.
                        List.First(c => c.CollectorId == jalderiaCollector.CollectorId).Refresh();
                    }
                    else
                    {
                        List.Add(collector);
                    }
                }

                // Items whose id no longer appears in the directory are gathered into a separate
                // list first, so the list is not changed while it is being enumerated.
                var removedCollectors = List.Where(el => jalderiaCollectors.All(c => c.CollectorId != el.CollectorId)).ToList();

                foreach (var removedCollector in removedCollectors)
                {
                    List.Remove(removedCollector);
                }

                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "collector collection has been initialized, collector count:{0}",
                    List.Count
                );
            }
        }

        /// <summary>
        /// Adds a typed object for a record without touching the directory; the object is built
        /// before the lock is taken.
        /// </summary>
        internal void AddInternal(P.NotificationCollector jalderiaCollector)
        {
            try
            {
                var collector = CreateCollector(jalderiaCollector);

                lock (Latch)
                {
                    List.Add(collector);

                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "new notification collector has been added to the local collection, notification collector id:{0}",
                        jalderiaCollector.CollectorId);
                }

                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, collector));
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(
                    TraceEventType.Error,
                    e,
                    "cannot add notification collector to the local collection, notification collector id:{0}",
                    jalderiaCollector.CollectorId
                );

                throw;
            }
        }

        /// <summary>
        /// Removes an object from the list only and leaves the directory alone; a false result from
        /// the list is traced as an error.
        /// </summary>
        internal bool RemoveInternal(NotificationCollector collector)
        {
            try
            {
                bool result;

                lock (Latch)
                {
                    result = List.Remove(collector);
                }

                if (result)
                {
                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "notification collector has been removed from the local collection, notification collector id:{0}",
                        collector.CollectorId
                    );

                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, collector));
                }
                else
                {
                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Error,
                        "notification collector hasn't been removed from the local collection, notification collector id:{0}",
                        collector.CollectorId
                    );
                }

                return result;
            }
            catch (Exception e)
            {
                // Unlike the other methods, this one swallows exceptions and reports them as
                // false; the null check keeps the tracing from throwing again.
                if (collector != null)
                {
                    Infrastructure.TraceSource.TraceException(
                        TraceEventType.Error,
                        e,
                        "cannot remove notification collector from local collection, id:{0}",
                        collector.CollectorId
                    );
                }

                return false;
            }
        }

        /// <summary>
        /// Maps each directory type to its subclass, whose constructor reads the record; a type
        /// value outside the five cases throws NotSupportedException.
        /// </summary>
        private NotificationCollector CreateCollector(
            P.NotificationCollector     jalderiaCollector)
        {
            NotificationCollector collector = null;

            switch (jalderiaCollector.CollectorType)
            {
                case Jalderia.Base.NotificationCollectorType.Unknown:
                    collector = new UnknownNotificationCollector(Infrastructure, jalderiaCollector);
                    break;
                case Jalderia.Base.NotificationCollectorType.Smtp:
                    collector = new SmtpNotificationCollector(Infrastructure, jalderiaCollector);
                    break;
                case Jalderia.Base.NotificationCollectorType.Syslog:
                    collector = new SysLogNotificationCollector(Infrastructure, jalderiaCollector);
                    break;
                case Jalderia.Base.NotificationCollectorType.WinLog:
                    collector = new WinLogNotificationCollector(Infrastructure, jalderiaCollector);
                    break;
                case Jalderia.Base.NotificationCollectorType.File:
                    collector = new FileNotificationCollector(Infrastructure, jalderiaCollector);
                    break;
                default:
                    throw new NotSupportedException(String.Format("Collector of {0} type is not supported",
                                                                 jalderiaCollector.CollectorType));
            }
            return collector;
        }
    }
}
