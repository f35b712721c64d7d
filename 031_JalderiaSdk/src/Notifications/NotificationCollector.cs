/*
 * Holds the shared state of a notification collector that mirrors a record in the directory: id,
 * name, description, type, times, host and port, with most access guarded by the Latch lock.
 * Public setters mark the object dirty and raise a change event. Update copies the editable fields
 * onto a directory record and clears the dirty flag only when the write succeeds.
 * Refresh(collector) overwrites local fields from a record and discards pending changes, and Add
 * registers a new record and takes back the id and times the server assigns. Subclasses extend
 * RefreshCollectorInternal and supply their own Refresh, Update and Add.
 */
using System;
using System.Diagnostics;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory;
using P=Jalderia.ObjectModel.Notifications;

namespace Jalderia.Sdk.Notifications
{
    public abstract class NotificationCollector : DirectoryObject
    {
        /// <summary>
        /// Guid.Empty until Add or the record-based constructor sets it; subclasses use it to fetch
        /// the matching directory record.
        /// </summary>
        private Guid collectorId;
        private String name;
        private String description;
        private Jalderia.Base.NotificationCollectorType collectorType;
        private DateTime creationTime;
        /// <summary>
        /// DateTime.MinValue until filled from the directory; FileNotificationCollector.Refresh
        /// treats that value as disconnected.
        /// </summary>
        private DateTime modificationTime;
        private String host;
        private Int64 port;
            
        internal NotificationCollector(
            Infrastructure                  infrastructure,
            P.NotificationCollector         collector
        ) : this(infrastructure, collector.CollectorType, collector.Name)
        {
            // These assignments go through the property setters, so a freshly loaded object is
            // marked dirty and raises one change event per field.
            CollectorId     = collector.CollectorId;
            CreationTime    = collector.CreationTime;
            Description     = collector.Description;
            Host            = collector.Host;
            ModificationTime
                            = collector.ModificationTime;
            Port            = collector.Port;
        }

        /// <summary>
        /// Type and name go straight into fields, so these two assignments do not set IsDirty;
        /// afterwards only Refresh(collector) changes the type.
        /// </summary>
        internal NotificationCollector(Infrastructure infrastructure, Base.NotificationCollectorType type, String name) : base(infrastructure)
        {
            this.collectorType  = type;
            this.name           = name;
        }

        public Guid CollectorId
        {
            get
            {
                lock (Latch)
                {
                    return this.collectorId;
                }
            }
            internal set
            {
                this.collectorId    = value;
                    
                IsDirty             = true;
                
                NotifyPropertyChanged("CollectorId");
            }
        }

        public String Name
        {
            get
            {
                lock (Latch)
                {
                    return this.name;
                }
            }
            set
            {
                this.name = value;
            
                IsDirty = true;
            
                NotifyPropertyChanged("Name");
            }
        }
        
        public String Description
        {
            get
            {
                return this.description;
            }
            set
            {
                lock (Latch)
                {
                    this.description    = value;

                    IsDirty = true;

                    NotifyPropertyChanged("Description");
                }
            }
        }

        public Jalderia.Base.NotificationCollectorType CollectorType
        {
            get
            {
                lock (Latch)
                {
                    return this.collectorType;
                }
            }
        }

        public DateTime CreationTime
        {
            get
            {
                lock (Latch)
                {
                    return this.creationTime;
                }
            }
            internal set
            {
                lock (Latch)
                {
                    this.creationTime   = value;

                    IsDirty = true;

                    NotifyPropertyChanged("CreationTime");
                }
            }
        }

        public DateTime ModificationTime
        {
            get
            {
                lock (Latch)
                {
                    return this.modificationTime;
                }
            }
            internal set
            {
                lock (Latch)
                {
                    this.modificationTime   = value;

                    IsDirty = true;

                    NotifyPropertyChanged("ModificationTime");
                }
            }
        }

        public String Host
        {
            get
            {
                lock (Latch)
                {
                    return this.host;
                }
            }
            set
            {
                lock (Latch)
                {
                    this.host   = value;

                    IsDirty = true;

                    NotifyPropertyChanged("Host");
                }
            }
        }

        public Int64 Port
        {
            get
            {
                lock (Latch)
                {
                    return this.port;
                }
            }
            set
            {
                lock (Latch)
                {
                    this.port   = value;

                    IsDirty = true;

                    NotifyPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// Writes fields directly rather than through setters, so no change events are raised, then
        /// clears IsDirty if it was set; the trace records that local edits were dropped.
        /// </summary>
        internal void Refresh(P.NotificationCollector collector)
        {
            try
            {
                lock (Latch)
                {
                    this.collectorId    = collector.CollectorId;
                    this.name           = collector.Name;
                    this.collectorType  = collector.CollectorType;
                    this.creationTime   = collector.CreationTime;
                    this.description    = collector.Description;
                    this.host           = collector.Host;
                    this.modificationTime
                                        = collector.ModificationTime;
                    this.port           = collector.Port;

                    // When nothing was pending there is nothing to discard, so the trace and the
                    // flag reset are skipped.
                    if (!IsDirty)
                    {
                        return;
                    }
                    
                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "collector data has been read from the directory, all changes are discarded, host:{0}, type:{1}",
                        Host, CollectorType
                    );
            
                    IsDirty = false;
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null record failing on its first read, is traced and
                // rethrown unchanged, so callers see the original exception.
                Infrastructure.TraceSource.TraceException(
                    TraceEventType.Error,
                    e,
                    "cannot refresh collector, host:{0}, type:{1}",
                    Host, CollectorType
                );

                throw;
            }
        }

        /// <summary>
        /// The caller passes a record already fetched from the directory. Only Name, Description,
        /// Host and Port are copied here, so type-specific fields must be set before the call; id,
        /// type and times stay as fetched.
        /// </summary>
        internal bool Update(P.NotificationCollector collector)
        {
            collector.Name          = name;
            collector.Description   = description;
            collector.Host          = host;
            collector.Port          = port;

            // The record is passed by ref and the result decides the dirty flag; whatever record
            // the manager hands back is not copied into this object.
            bool result = Infrastructure.NotificationCollectorManager.UpdateCollector(ref collector);

            if (result)
            {
                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "collector data has been written to the directory, all changes are saved, collector name:{0}, id:{1}",
                    Name, collectorId
                );

                IsDirty = false;
            }
            else
            {
                // A false result is traced as a server-side conflict and IsDirty stays set, so a
                // later Update tries again with the same local values.
                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Warning,
                    "collector data has not been written because of update conflict on the server side, collector name:{0}, id:{1}",
                    Name, CollectorId
                );
            }

            return result;
        }

        /// <summary>
        /// Applies a record to an existing object under the lock. Unlike Refresh(collector), it
        /// runs the virtual RefreshCollectorInternal, so subclasses apply their own fields too.
        /// </summary>
        internal void RefreshCollector(P.NotificationCollector collector)
        {
            try
            {
                lock (Latch)
                {
                    RefreshCollectorInternal(collector);

                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "notification collector has been refreshed at the local collection, collector id:{0}",
                        collector.CollectorId
                    );
                }
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(
                    TraceEventType.Error,
                    e,
                    "cannot refresh notification collector data at local collection, notification collector id:{0}",
                    CollectorId
                );
                   
                throw;
            }
        }

        protected virtual void RefreshCollectorInternal(P.NotificationCollector collector)
        {
            // The File override calls base first and casts afterwards, so this check stops a
            // record of another type before that cast runs.
            if (CollectorType != collector.CollectorType)
            {
                throw new ArgumentException(String.Format(
                    "omn.collector id = {0}, type = {1} not equals sdk collector id = {2}, type = {3}",
                    collector.CollectorId,
                    collector.CollectorType,
                    CollectorId,
                    CollectorType
                ));
            }
            
            // Goes through the setters, so each field raises a change event and the object ends up
            // dirty.
            Name        = collector.Name;
            Host        = collector.Host;
            Port        = collector.Port;
            Description = collector.Description;
        }

        /// <summary>
        /// The caller supplies a record of the subclass's record type. This method fills the shared
        /// fields, registers the record, and copies back the values the directory assigned.
        /// </summary>
        internal void Add(P.NotificationCollector collector)
        {
            try
            {
                lock (Latch)
                {
                    collector.Name          = Name;
                    collector.Host          = Host;
                    collector.Port          = Port;
                    collector.Description   = Description;

                    // The File subclass's Delay is written here as well, so it reaches the record
                    // even if the record was built without it.
                    if (this is FileNotificationCollector)
                    {
                        ((P.FileNotificationCollector) collector).Delay = ((FileNotificationCollector) this).Delay;
                    }

                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "try to add collector data to the directory, collector name:{0} type: {1}",
                        Name, CollectorType
                    );

                    // The record is passed by ref, so the id and times read next come from
                    // whatever the manager leaves in it.
                    Infrastructure.NotificationCollectorManager.AddCollector(ref collector);

                    // These internal setters mark the object dirty, so a newly added collector
                    // reports IsDirty as true.
                    CollectorId         = collector.CollectorId;
                    CreationTime        = collector.CreationTime;
                    ModificationTime    = collector.ModificationTime;
                    
                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "new collector data has been written to the directory, all changes are saved, collector name:{0}, id:{1}",
                        Name, CollectorType
                    );
                }
            }
            catch (Exception e)
            {
                // If AddCollector throws, the copy-back lines are never reached and the id and
                // times keep their previous values.
                Infrastructure.TraceSource.TraceException(
                    TraceEventType.Error,
                    e,
                    "cannot add new collector to the directory, collector name:{0}",
                    Name
                );

                throw;
            }
        }
    }
}
