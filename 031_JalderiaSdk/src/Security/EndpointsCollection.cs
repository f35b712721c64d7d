/*
 * Keeps the in-memory list of Endpoint objects, guarded by Latch, in step with the directory
 * reached through EndpointsManager. Add refuses a second endpoint with the same type and
 * case-insensitive host, stores it through Endpoint.Add and appends it. Remove deletes from the
 * directory by EndpointId before dropping the list entry. Refresh merges the directory listing
 * into the list by EndpointId, while AddInternal and RemoveInternal change only the list. List
 * changes made outside Refresh raise CollectionChanged after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory;

namespace Jalderia.Sdk.Security
{
    /// <summary>
    /// Represents collection of endpoints defined in directory resource.
    /// </summary>
    public class EndpointsCollection : InfrastructureCollection<Endpoint>
    {
        /// <summary>
        /// Endpoint collection constructor.
        /// </summary>
        /// <param name="infrastructure">Infrastructure value.</param>
        public EndpointsCollection(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        /// <summary>
        /// Adds endpoint to infrastructure.
        /// </summary>
        /// <param name="endpoint">Endpoint added.</param>
        public override void Add(Endpoint endpoint)
        {
            try
            {
                lock (Latch)
                {
                    // Duplicates are found by EndpointType and a case-insensitive Host, so an
                    // existing endpoint on host "Srv" blocks one of the same type on "srv"; the
                    // exception is traced by the catch below.
                    if (List.FirstOrDefault(endPoint => endPoint.EndpointType == endpoint.EndpointType && string.Compare(endPoint.Host, endpoint.Host, true) == 0) != null)
                    {
                        throw new InvalidOperationException(string.Format("endpoint has been already added, endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType));
                    }
                    // Endpoint.Add writes to the directory while Latch is still held; if it
                    // throws, nothing is appended and no notification is raised.
                    endpoint.Add();

                    List.Add(endpoint);

                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "new endpoint has been added, endpoint host:{0}, type:{1}",
                        endpoint.Host,
                        endpoint.EndpointType);
                }

                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, endpoint));
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add endpoint, host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                throw;
            }
        }

        /// <summary>
        /// Clears the entire collection.
        /// </summary>
        public override void Clear()
        {
            // try to remove  (copy to avoid exception changes list)
            foreach (Endpoint endpoint in List.ToList())
            {
                // Each Remove deletes from the directory and raises its own notification. Failures
                // are swallowed so the loop continues, and the re-entrant lock lets Remove take
                // Latch again.
                try
                {
                    lock (Latch)
                    {
                        Remove(endpoint);
                    }
                }
                catch
                {
                }
            }

            // clear collection (regardless of the result)
            List.Clear();
            // The list is emptied even where a directory deletion failed, and one Reset
            // notification follows.
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        
        /// <summary>
        /// Removes endpoint from infrastructure.
        /// </summary>
        /// <param name="endpoint">Endpoint to be removed.</param>
        /// <returns>True, if endpoint has been removed otherwise false.</returns>
        public override bool Remove(Endpoint endpoint)
        {
            try
            {
                // The directory is changed first, keyed by EndpointId; if the deletion throws, the
                // list is left as it was and the exception is rethrown after tracing.
                Infrastructure.EndpointsManager.DeleteEndpoint(endpoint.EndpointId);

                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "endpoint has been removed from the directory, endpoint host:{0}, type:{1}",
                    endpoint.Host,
                    endpoint.EndpointType);

                bool remove;
                lock (Latch)
                {
                    remove = List.Remove(endpoint);
                }

                // Only an actual list removal is announced, and a false return still follows a
                // completed directory deletion.
                if (remove)
                {
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, endpoint));
                }

                return remove;
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                throw;
            }
        }

        /// <summary>
        /// Refreshes all data from collection.
        /// </summary>
        public override void Refresh()
        {

            lock (Latch)
            {
                // The listing is materialised once so it can be walked for the merge and again for
                // the stale-entry check.
                List<Jalderia.ObjectModel.Directory.Endpoint> endPoints = this.Infrastructure.EndpointsManager.EnumEndpoints().ToList();

                foreach (var endPoint in endPoints)
                {
                    // This object is built for every listing entry but kept only when no list
                    // entry has that EndpointId. The initializer goes through the setters, so the
                    // new object is marked dirty and raises property notifications.
                    var endpoint = new Endpoint(Infrastructure)
                    {
                        Name = endPoint.Name,
                        CreationTime = endPoint.CreationTime,
                        Description = endPoint.Description,
                        EndpointId = endPoint.EndpointId,
                        EndpointType = endPoint.EndpointType,
                        Host = endPoint.Host,
                        ModificationTime = endPoint.ModificationTime,
                        Port = endPoint.Port
                    };

                    // An existing entry is matched by EndpointId and resynced through
                    // Endpoint.Refresh, which reads it again from the directory and throws if it
                    // is gone. For example, listing {1, 2} against list {2, 3} refreshes 2 and
                    // adds 1, and 3 is removed below, leaving a count of 2.
                    if (List.Any(endp => endp.EndpointId == endPoint.EndpointId))
                    {
                        List.First(endp => endp.EndpointId == endPoint.EndpointId).Refresh();
                    }
                    else
                    {
                        List.Add(endpoint);
                    }
                }

                // Entries whose EndpointId is absent from the listing are first gathered into a
                // separate list, so that List can be changed while walking them.
                var endp1 = List.Where(el => endPoints.All(end => end.EndpointId != el.EndpointId)).ToList();

                foreach (var endpoint in endp1)
                {
                    List.Remove(endpoint);
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "endpoints collection has been initialized, endpoint count:{0}", List.Count);
            }
        }

        /// <summary>
        /// Internal method for add only.
        /// Adds endpoint to the local collection.
        /// </summary>
        /// <param name="endpoint">Endpoint value.</param>
        internal void AddInternal(Jalderia.ObjectModel.Directory.Endpoint endpoint)
        {
            Endpoint endp;

            try
            {
                // Wraps the given structure with no directory write and no duplicate check.
                endp = new Endpoint(Infrastructure, endpoint);

                lock (Latch)
                {
                    List.Add(endp);
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new endpoint has been added to the local collection, endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                }

                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, endp));
            }
            catch (Exception e)
            {
                // Uses the raw structure for the trace, since endp does not exist if construction
                // failed.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add endpoint to the local collection, endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                throw;
            }
        }

        /// <summary>
        /// Internal method for remove only.
        /// Removes endpoint from the local collection.
        /// </summary>
        /// <param name="endpoint">Endpoint value.</param>
        /// <returns>True, if endpoint has been removed otherwise false.</returns>
        internal bool RemoveInternal(Endpoint endpoint)
        {
            try
            {
                bool remove;

                lock (Latch)
                {
                    remove = List.Remove(endpoint);
                }

                if (remove)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "endpoint has been removed from the local collection, endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, endpoint));
                }
                else
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "endpoint hasn't been removed from the local collection, endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                }

                return remove;
            }
            catch (Exception e)
            {
                // Failures end in false instead of a rethrow, and tracing is skipped for a null
                // endpoint since no host or type is available.
                if (endpoint != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove endpoint from local collection, host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
                }

                return false;
            }
        }
    }
}
