/*
 * Keeps a local list of notification streams in step with the server-side stream manager and
 * raises collection-changed events for callers. Public Add, Remove and Clear change the server
 * first and then the local List, all under Latch. Refresh pulls the server's full stream set and
 * matches the local list to it by StreamId without raising events. AddInternal and RemoveInternal
 * change only the local list and swallow their failures. CreateStream turns each object-model
 * stream into the matching SDK stream type and copies its common fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Sdk.Notifications;
using Jalderia.Sdk.Searching;
using Jalderia.Base.Tracing;


namespace Jalderia.Sdk.Notifications
{
    public class NotificationStreamCollection : InfrastructureCollection<NotificationStream>
    {
        public NotificationStreamCollection(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        /// <summary>
        /// Registers on the server via stream.Add(), then adds locally; if that throws, List stays
        /// as it was and no Add event is raised.
        /// </summary>
        public override void Add(NotificationStream stream)
        {
            // Any failure, whether from the server registration or the local add, is traced with
            // the stream's name and component and then rethrown unchanged.
            try
            {
                lock (Latch)
                {
                    stream.Add();
                    List.Add(stream);

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new stream has been added to the infrastructure, stream name:{0}, component:{1}", stream.Name, stream.Component);
                }

                // The event is raised after Latch is released, so handlers run without holding the
                // collection lock.
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, stream));
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add stream to the infrastructure, stream name:{0}, component:{1}", stream.Name, stream.Component);
                throw;
            }
        }

        public override void Clear()
        {
            lock (Latch)
            {
                // ToList snapshots the list so the loop reads a fixed copy. DeleteStream's bool
                // result is ignored here, so a stream the server no longer has does not stop the
                // clear. An exception from it leaves the method before List.Clear, so the local
                // list keeps every entry.
                foreach (var stream in List.ToList())
                {
                    Infrastructure.NotificationStreamManager.DeleteStream(stream.StreamId);
                }

                List.Clear();
            }

            // A single Reset event stands in for per-item Remove events, and it is raised even
            // when the list was already empty.
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public override bool Remove(NotificationStream stream)
        {
            try
            {
                lock (Latch)
                {
                    // The server delete comes first. When it reports false, nothing is removed
                    // locally, and the ApplicationException is traced and rethrown by the catch
                    // below.
                    if (!Infrastructure.NotificationStreamManager.DeleteStream(stream.StreamId))
                        throw new ApplicationException("Cannot remove stream because it cannot be found at infrastructure");

                    var result = List.Remove(stream);

                    // If the server delete succeeded but the stream was not in the local list, the
                    // method returns false and raises no event. Unlike Add, this event is raised
                    // while Latch is still held.
                    if (result)
                    {
                        NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, stream));
                    }

                    return result;
                }
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove stream, name:{0}, component:{1}", stream.Name, stream.Component);
                throw;
            }
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // The server list is read once into memory so it can be scanned again in the
                // stale-entry pass below.
                var jalderiaStreams = Infrastructure.NotificationStreamManager.EnumStreams().ToList();

                foreach (var jalderiaStream in jalderiaStreams)
                {
                    var stream = CreateStream(jalderiaStream);

                    // Entries are matched by StreamId, not by reference. An existing entry
                    // refreshes itself from the server, and an id seen for the first time gets the
                    // newly built stream.
                    if (List.Any(s => s.StreamId == jalderiaStream.StreamId))
                    {
                        List.First(s => s.StreamId == jalderiaStream.StreamId).Refresh();
                    }
                    else
                    {
                        List.Add(stream);
                    }
                }

                // Drops local entries whose StreamId the server no longer lists; the ToList copy
                // lets List be changed inside the loop. Example: local A and B with server B and C
                // leaves B refreshed, C added, A removed, and a traced count of 2. None of these
                // changes raises a collection-changed event.
                foreach (var stream in List.Where(el => jalderiaStreams.All(c => c.StreamId != el.StreamId)).ToList())
                {
                    List.Remove(stream);
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "stream collection has been initialized, stream count:{0}", List.Count);
            }
        }

        /// <summary>
        /// Adds a stream the server already has to the local list only, with no duplicate check by
        /// StreamId.
        /// </summary>
        internal void AddInternal(Jalderia.ObjectModel.Notifications.NotificationStream jalderiaStream)
        {
            try
            {
                // The SDK object is built before taking Latch, so the mapping work does not hold
                // the lock.
                var stream = CreateStream(jalderiaStream);

                lock (Latch)
                {
                    List.Add(stream);

                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new notification stream has been added to the local collection, notification stream id:{0}", jalderiaStream.StreamId);
                }

                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, stream));
            }
            catch (Exception e)
            {
                // Errors are traced but not rethrown, so a failed mapping leaves the list
                // unchanged and the caller sees no exception.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add notification stream to the local collection, notification stream id:{0}", jalderiaStream.StreamId);
            }
        }

        /// <summary>
        /// Removes a stream from the local list only and does not contact the server. It returns
        /// false both when the stream was not found and when an exception was thrown.
        /// </summary>
        internal bool RemoveInternal(NotificationStream stream)
        {
            try
            {
                bool result;

                lock (Latch)
                {
                    result = List.Remove(stream);
                }

                // The trace and the event both happen after Latch is released.
                if (result)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "notification stream has been removed from the local collection, notification stream id:{0}", stream.StreamId);
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, stream));
                }
                else
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "notification stream hasn't been removed from the local collection, notification stream id:{0}", stream.StreamId);
                }

                return result;
            }
            catch (Exception e)
            {
                // The null check keeps the trace call from failing a second time when the stream
                // itself was null.
                if (stream != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove notification stream from local collection, id:{0}", stream.StreamId);
                }
                return false;
            }
        }

        /// <summary>
        /// Picks the SDK type from the object-model stream's runtime type: task streams, event
        /// streams, or an unknown stream for anything else.
        /// </summary>
        private NotificationStream CreateStream(Jalderia.ObjectModel.Notifications.NotificationStream jalderiaStream)
        {
            NotificationStream result;

            if (jalderiaStream is ObjectModel.Notifications.TaskNotificationStream)
            {
                // A null server filter stays null rather than being mapped, while templates are
                // always mapped.
                result = new TaskNotificationStream(Infrastructure);
                ((TaskNotificationStream)result).Filter = jalderiaStream.Filter == null ? null : SearchFilterHelper.MapSearchFilter<TaskNotificationSearchFields>(jalderiaStream.Filter);
                ((TaskNotificationStream)result).Templates = NotificationStreamHelper<TaskNotificationSearchFields, TaskEventId>.ObjectModelToSdkStreamTemplates(jalderiaStream.Templates);
            }
            else if (jalderiaStream is ObjectModel.Notifications.EventNotificationStream)
            {
                result = new EventNotificationStream(Infrastructure);
                ((EventNotificationStream)result).Filter = jalderiaStream.Filter == null ? null : SearchFilterHelper.MapSearchFilter<EventNotificationSearchFields>(jalderiaStream.Filter);
                ((EventNotificationStream)result).Templates = NotificationStreamHelper<EventNotificationSearchFields, EventEventId>.ObjectModelToSdkStreamTemplates(jalderiaStream.Templates);
            }
            else
            {
                // The fallback casts to the object-model UnknownNotificationStream, so any other
                // type throws InvalidCastException here. The component is converted to
                // ComponentId.
                result = new UnknownNotificationStream(Infrastructure, (ComponentId)jalderiaStream.Component) {Error = ((ObjectModel.Notifications.UnknownNotificationStream) jalderiaStream).Error};
            }

            // These common fields are set in every branch, after the type-specific ones.
            result.CreationTime = jalderiaStream.CreationTime;
            result.Description = jalderiaStream.Description;
            result.Disable = jalderiaStream.Disable;
            result.ModificationTime = jalderiaStream.ModificationTime;
            result.Name = jalderiaStream.Name;
            result.StreamCollectors = jalderiaStream.StreamCollectors == null ? null : result.ObjectModelToSdkStreamCollectors(jalderiaStream.StreamCollectors);
            result.StreamId = jalderiaStream.StreamId;

            return result;
        }
    }
}
