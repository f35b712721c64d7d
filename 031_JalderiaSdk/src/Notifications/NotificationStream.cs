/*
 * Keeps a local copy of one notification stream's settings and keeps it in step with the
 * infrastructure's NotificationStreamManager. The copy holds the name, description, disabled flag,
 * collectors and timestamps. Setters change fields under the shared Locker, mark the object dirty,
 * and raise a property-change notification after the lock is released. Add builds a server-side
 * stream of the matching kind and takes back the id and times the server assigns. Update writes
 * back only when dirty, while Refresh and RefreshStream pull state from the server or from a
 * cached object. Subclasses add their own fields through the OnUpdateStreamProperties and
 * OnRefreshStreamProperties hooks.
 */
namespace Jalderia.Sdk.Notifications
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using Jalderia.Base;
    using Jalderia.Base.Tracing;
    using Jalderia.ObjectModel.Notifications;
    using Jalderia.Sdk.Directory;

    #endregion

    /// <summary>
    /// Add tells the kinds apart by runtime type, so any subclass other than the task and event
    /// streams must be an UnknownNotificationStream, or the cast in Add throws.
    /// </summary>
    public abstract class NotificationStream : DirectoryObject
    {
        #region Fields

        /// <summary>
        /// Stream id.
        /// </summary>
        private Guid streamId;

        /// <summary>
        /// Name.
        /// </summary>
        private string name;

        /// <summary>
        /// Description.
        /// </summary>
        private string description;

        /// <summary>
        /// Component.
        /// </summary>
        private ComponentId component;

        /// <summary>
        /// If true stream is disable.
        /// </summary>
        private bool disable;

        /// <summary>
        /// Creation time.
        /// </summary>
        private DateTime creationTime;

        /// <summary>
        /// Modification time.
        /// </summary>
        private DateTime modificationTime;

        /// <summary>
        /// Stream collectors.
        /// </summary>
        private IEnumerable<NotificationStreamCollector> streamCollectors;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationStream"/> class.
        /// </summary>
        /// <param name="infrastructure">
        /// Management infrastructure.
        /// </param>
        /// <param name="component">
        /// Component of the stream.
        /// </param>
        internal NotificationStream(Infrastructure infrastructure, ComponentId component)
            : base(infrastructure)
        {
            // Component has no setter, so the value given here is fixed until Refresh overwrites
            // it from the server copy.
            this.component = component;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets stream id.
        /// </summary>
        /// <value>
        /// A <see cref="System.Guid"/>.
        /// </value>
        public Guid StreamId
        {
            get
            {
                lock (Locker)
                {
                    return this.streamId;
                }
            }

            internal set
            {
                lock (Locker)
                {
                    // An internal setter, because the id comes from the server in Add and Refresh
                    // rather than from callers.
                    this.streamId = value;
                    this.IsDirty = true;
                }
                // Raised after the lock is released, so handlers run without Locker held when the
                // setter is called from outside a lock.
                this.NotifyPropertyChanged("StreamId");
            }
        }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        /// <value>
        /// A <see cref="System.String"/>.
        /// </value>
        public string Name
        {
            get
            {
                lock (Locker)
                {
                    return this.name;
                }
            }

            set
            {
                lock (Locker)
                {
                    // IsDirty is set even when the new value equals the old one, so assigning the
                    // same name still makes the next Update write.
                    this.name = value;
                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        /// <value>
        /// A <see cref="System.String"/>.
        /// </value>
        public string Description
        {
            get
            {
                lock (Locker)
                {
                    return this.description;
                }
            }

            set
            {
                lock (Locker)
                {
                    this.description = value;
                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets component.
        /// </summary>
        /// <value>
        /// A <see cref="Jalderia.Base.ComponentId"/>.
        /// </value>
        public ComponentId Component
        {
            get
            {
                lock (Locker)
                {
                    return this.component;
                }
            }
        }

        /// <summary>
        /// Gets or sets event checking disable value. If disable is true event checking doesn't work.
        /// </summary>
        /// <value>
        /// A <see cref="System.Boolean"/>.
        /// </value>
        public bool Disable
        {
            get
            {
                lock (Locker)
                {
                    return this.disable;
                }
            }

            set
            {
                lock (Locker)
                {
                    // Only stored and sent to the server here, and nothing in this class reads it.
                    this.disable = value;
                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("Disable");
            }
        }

        /// <summary>
        /// Gets creation time.
        /// </summary>
        /// <value>
        /// A <see cref="System.DateTime"/>.
        /// </value>
        public DateTime CreationTime
        {
            get
            {
                lock (Locker)
                {
                    return this.creationTime;
                }
            }

            internal set
            {
                lock (Locker)
                {
                    this.creationTime = value;
                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("CreationTime");
            }
        }

        /// <summary>
        /// Gets modification time.
        /// </summary>
        /// <value>
        /// A <see cref="System.DateTime"/>.
        /// </value>
        public DateTime ModificationTime
        {
            get
            {
                lock (Locker)
                {
                    return this.modificationTime;
                }
            }

            internal set
            {
                lock (Locker)
                {
                    this.modificationTime = value;
                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("ModificationTime");
            }
        }

        /// <summary>
        /// Gets stream collectors.
        /// </summary>
        /// <value>
        /// A <see cref="IEnumerable{T}"/> of <see cref="NotificationStreamCollector"/>.
        /// </value>
        public IEnumerable<NotificationStreamCollector> StreamCollectors
        {
            get
            {
                lock (Locker)
                {
                    // Returns the stored sequence itself, so changes made to the underlying
                    // collection do not set IsDirty; reassign the property to have Update send
                    // them.
                    return this.streamCollectors;
                }
            }

            set
            {
                lock (Locker)
                {
                    this.streamCollectors = value;
                    this.IsDirty = true;
                }
                this.NotifyPropertyChanged("StreamCollectors");
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Writes stream changes to the server.
        /// </summary>
        /// <returns>
        /// True if stream was written to the server. If stream has been modified by another user returns false and changes don't save.
        /// If method writes then ModificationTime is updated.
        /// </returns>
        /// <exception cref="ApplicationException">
        /// if stream cannot be updated because it isn't registered at infrastructure.
        /// </exception>
        public override bool Update()
        {
            // Update works on the server's current copy and overwrites it field by field, so
            // server fields not assigned below or in OnUpdateStreamProperties keep their server
            // values.
            var objModelStream = this.Infrastructure.NotificationStreamManager.GetStream(StreamId);
            // A clean object returns true without calling UpdateStream, so "nothing to save" and
            // "saved" look the same to the caller.
            if (!IsDirty)
            {
                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "stream has not been written because the object is not changed, id:{0}, component:{1}",
                    this.StreamId,
                    this.Component);
                return true;
            }

            // Checked only after the dirty test, so a clean stream that is not registered returns
            // true instead of throwing.
            if (objModelStream == null)
            {
                throw new ApplicationException("Stream cannot be updated, because it isn't registered at infrastructure");
            }

            objModelStream.Name = this.name;
            objModelStream.Description = this.description;
            objModelStream.Disable = this.disable;
            // A null collector list is sent as null, not as an empty list.
            objModelStream.StreamCollectors = this.streamCollectors == null
                                                  ? null
                                                  : SdkToObjectModelStreamCollectors(this.streamCollectors);
            // Lets the subclass write its own fields, such as the filter and templates, into the
            // object before it is written, so it must run before UpdateStream.
            this.OnUpdateStreamProperties(objModelStream);
            // False means the write conflicted with a change on the server. IsDirty then stays
            // true, so the local edits are kept, and a later Refresh would discard them.
            bool isWritten = this.Infrastructure.NotificationStreamManager.UpdateStream(ref objModelStream);
            if (isWritten)
            {
                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "stream data has been written to the directory, all changes are saved, stream name:{0}, component:{1}",
                    this.Name,
                    this.Component);
                IsDirty = false;
            }
            else
            {
                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Warning,
                    "stream data has not been written because of update conflict on the server side, stream name:{0}, component:{1}",
                    this.Name,
                    this.Component);
            }

            return isWritten;
        }

        /// <summary>
        /// Reads stream changes from the server and updates stream state.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Trying ro refresh disconnected object or object is not found.
        /// </exception>
        public override void Refresh()
        {
            try
            {
                lock (Locker)
                {
                    // A default time means this object never received server data, since Add and
                    // Refresh set it. A newly constructed stream has DateTime.MinValue here and
                    // fails before any server call. The getter takes Locker again, which works
                    // because Monitor locks are re-entrant on the same thread.
                    if (ModificationTime == default(DateTime))
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "Cannot read stream, object is disconnected, name:{0}, component:{1}", Name, Component));
                    }

                    // The lookup uses the current StreamId, so the object must already have an id
                    // from Add or an earlier read.
                    var objModelStream = this.Infrastructure.NotificationStreamManager.GetStream(this.StreamId);

                    if (objModelStream == null)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "Cannot read stream from directory, object is not found, name:{0}, component:{1}",
                                this.Name,
                                this.Component));
                    }
                    
                    // Fields are assigned directly rather than through setters, so no
                    // property-change notifications are raised and IsDirty is not set by these
                    // assignments.
                    streamId = objModelStream.StreamId;
                    name = objModelStream.Name;
                    component = (ComponentId)objModelStream.Component;
                    creationTime = objModelStream.CreationTime;
                    description = objModelStream.Description;
                    modificationTime = objModelStream.ModificationTime;
                    disable = objModelStream.Disable;
                    // Conversion can drop SMTP entries whose collector cannot be found, so the
                    // refreshed list may be shorter than the server's.
                    streamCollectors = objModelStream.StreamCollectors == null
                                           ? null
                                           : ObjectModelToSdkStreamCollectors(objModelStream.StreamCollectors);
                    // Runs after the base fields are copied, so the subclass reads its own fields
                    // from the same server object.
                    this.OnRefreshStreamProperties(objModelStream);

                    // The error text is copied only for the unknown kind. The cast assumes the
                    // server object is the object-model unknown stream whenever this object is the
                    // SDK unknown stream, and a mismatch throws inside the try below.
                    var specObject = this as UnknownNotificationStream;

                    if (specObject != null)
                    {
                        specObject.Error = ((ObjectModel.Notifications.UnknownNotificationStream)objModelStream).Error;
                    }

                    // Any unsaved local edits have just been overwritten, so the dirty flag is
                    // cleared and the loss is traced.
                    if (IsDirty)
                    {
                        Infrastructure.TraceSource.TraceMessage(
                            TraceEventType.Information, 
                            "stream data has been read from the directory, all changes are discarded, name:{0}, component:{1}", 
                            Name, 
                            Component);
                        IsDirty = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the two InvalidOperationExceptions above, is traced and
                // then rethrown with its original stack.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot refresh stream, name:{0}, component:{1}", Name, Component);
                throw;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds new notification stream to the server.
        /// </summary>
        internal override void Add()
        {
            try
            {
                lock (Locker)
                {
                    ObjectModel.Notifications.NotificationStream objModelStream;

                    // The checks pick the object-model class that matches this object's runtime
                    // type. Only the unknown kind passes Component and Error to its constructor.
                    if (this is TaskNotificationStream)
                    {
                        objModelStream = new ObjectModel.Notifications.TaskNotificationStream();
                    }
                    else if (this is EventNotificationStream)
                    {
                        objModelStream = new ObjectModel.Notifications.EventNotificationStream();
                    }
                    else
                    {
                        // Reached for any type other than the task and event streams, where the
                        // cast requires this object to be an UnknownNotificationStream.
                        objModelStream =
                            new ObjectModel.Notifications.UnknownNotificationStream((Jalderia.Common.JalderiaComponentFlag)this.Component, null, ((UnknownNotificationStream)this).Error);
                    }

                    // Properties are read through getters while Locker is held, which works
                    // because the lock is re-entrant.
                    objModelStream.Name = this.Name;
                    objModelStream.Description = this.Description;
                    objModelStream.Disable = this.Disable;
                    objModelStream.StreamCollectors = this.StreamCollectors == null
                                                          ? null
                                                          : SdkToObjectModelStreamCollectors(this.StreamCollectors);
                    // The same hook as in Update, so a new stream carries the subclass fields from
                    // the start.
                    this.OnUpdateStreamProperties(objModelStream);
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "try to add stream data to the directory, stream name:{0} component: {1}", Name, Component);
                    // Passed by ref so the manager can return the stream with its server-assigned
                    // id and times, which are copied back below.
                    this.Infrastructure.NotificationStreamManager.AddStream(ref objModelStream);
                    // These go through the internal setters, so each one marks the object dirty
                    // and raises its notification while Locker is still held. A later Update
                    // therefore writes even if nothing else changed.
                    this.StreamId = objModelStream.StreamId;
                    this.CreationTime = objModelStream.CreationTime;
                    // Setting a non-default time here is what lets Refresh run on this object
                    // afterwards.
                    this.ModificationTime = objModelStream.ModificationTime;
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new stream data has been written to the directory, all changes are saved, stream name:{0}, component:{1}", Name, Component);
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot add new stream to the directory, stream name:{0}", Name);
                throw;
            }
        }

        /// <summary>
        /// Performs conversion from stream SDK to JALDERIA notification stream view.
        /// </summary>
        /// <param name="sdkCollectors">Stream collectors.</param>
        /// <returns>Returns JALDERIA notification stream view.</returns>
        internal IEnumerable<Jalderia.ObjectModel.Notifications.NotificationStreamCollector> SdkToObjectModelStreamCollectors(
            IEnumerable<NotificationStreamCollector> sdkCollectors)
        {
            // Update and Add turn a null list into null before calling this method, because
            // enumerating null here would throw.
            var collectors = new List<Jalderia.ObjectModel.Notifications.NotificationStreamCollector>();

            foreach (var sdkCollector in sdkCollectors)
            {
                // Only the SMTP kind carries extra data, namely recipients and subject, which is
                // copied along with the id.
                if (sdkCollector is SmtpNotificationStreamCollector)
                {
                    collectors.Add(
                        new Jalderia.ObjectModel.Notifications.SmtpNotificationStreamCollector
                        {
                            CollectorId = sdkCollector.CollectorId,
                            Recipients = ((SmtpNotificationStreamCollector)sdkCollector).Recipients,
                            Subject = ((SmtpNotificationStreamCollector)sdkCollector).Subject
                        });
                }
                else if (sdkCollector is UnknownNotificationStreamCollector)
                {
                    // An unknown collector is sent with its Error and its CollectorId.
                    collectors.Add(
                        new Jalderia.ObjectModel.Notifications.UnknownNotificationStreamCollector(null, ((UnknownNotificationStreamCollector)sdkCollector).Error)
                        {
                            CollectorId = sdkCollector.CollectorId
                        });
                }
                else
                {
                    // Any other collector type keeps only its CollectorId, and its other
                    // properties are not sent.
                    collectors.Add(
                       new Jalderia.ObjectModel.Notifications.NotificationStreamCollector
                       {
                           CollectorId = sdkCollector.CollectorId
                       });
                }
            }

            // Always a new list with the same count and order as the input, possibly empty.
            return collectors;
        }

        /// <summary>
        /// Performs conversion from JALDERIA to SDK view.
        /// </summary>
        /// <param name="objectModelCollectors">Object model stream collectors.</param>
        /// <returns>Returns sdk stream collectors.</returns>
        internal IEnumerable<NotificationStreamCollector> ObjectModelToSdkStreamCollectors(
            IEnumerable<Jalderia.ObjectModel.Notifications.NotificationStreamCollector> objectModelCollectors)
        {
            // Output follows the input order but may hold fewer entries, because unresolved SMTP
            // entries are skipped.
            var sdkCollectors = new List<NotificationStreamCollector>();

            foreach (var objectModelCollector in objectModelCollectors)
            {
                if (objectModelCollector is Jalderia.ObjectModel.Notifications.SmtpNotificationStreamCollector)
                {
                    // SMTP entries need the full collector definition, so the manager's collectors
                    // are scanned by id once for each entry. FirstOrDefault with "as" gives null
                    // when no collector has that id or when the one found is not an SMTP
                    // collector.
                    var objModelCollector = this.Infrastructure.NotificationCollectorManager.EnumCollectors().
                        FirstOrDefault(c => c.CollectorId.Equals(objectModelCollector.CollectorId)) as 
                        Jalderia.ObjectModel.Notifications.SmtpNotificationCollector;
                    // On null the entry is left out without error, so an Update after this refresh
                    // writes the shorter list.
                    if (objModelCollector != null)
                    {
                        sdkCollectors.Add(
                            new SmtpNotificationStreamCollector(
                                new SmtpNotificationCollector(this.Infrastructure, objModelCollector))
                            {
                                Recipients = ((Jalderia.ObjectModel.Notifications.SmtpNotificationStreamCollector)objectModelCollector).Recipients,
                                Subject = ((Jalderia.ObjectModel.Notifications.SmtpNotificationStreamCollector)objectModelCollector).Subject
                            });
                    }
                }
                else if (objectModelCollector is Jalderia.ObjectModel.Notifications.UnknownNotificationStreamCollector)
                {
                    // The unknown kind is rebuilt around a placeholder collector that holds only
                    // the id and an empty string, and the error text is copied from the
                    // object-model entry.
                    sdkCollectors.Add(
                        new UnknownNotificationStreamCollector(
                            new UnknownNotificationCollector(this.Infrastructure, string.Empty)
                            {
                                CollectorId = objectModelCollector.CollectorId
                            })
                            {
                                Error = ((Jalderia.ObjectModel.Notifications.UnknownNotificationStreamCollector)objectModelCollector).Error
                            });
                }
                else
                {
                    // Any other object-model type is wrapped as a plain stream collector over a
                    // placeholder that holds only the id.
                    sdkCollectors.Add(
                        new NotificationStreamCollector(
                            new UnknownNotificationCollector(this.Infrastructure, string.Empty)
                            {
                                CollectorId = objectModelCollector.CollectorId
                            }));
                }
            }
            
            return sdkCollectors;
        }
        
        /// <summary>
        /// Reads notification stream data from cached local collection and updates object state.
        /// </summary>
        /// <param name="stream">Instance of notification stream from cache.</param>
        internal void RefreshStream(ObjectModel.Notifications.NotificationStream stream)
        {
            // Updates from a cached object without a server call and without the ModificationTime
            // check that Refresh applies.
            try 
            {
                lock (Locker)
                {
                    // A virtual call, so subclass overrides run, and they also run while Locker is
                    // held.
                    this.RefreshStreamInternal(stream);
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "notification stream has been refreshed at the local collection, stream id:{0}", stream.StreamId);
                }
            }
            catch (Exception ex)
            {
                // Uses this object's own id, which RefreshStreamInternal does not change, instead
                // of the cached stream's id.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot refresh notification stream data, notification stream id:{0}", this.StreamId);
                throw;
            }
        }
        
        /// <summary>
        /// For internal purpose fills local instance from object model stream. For inheritor's purpose.
        /// </summary>
        /// <param name="stream">Object model stream.</param>
        protected virtual void RefreshStreamInternal(Jalderia.ObjectModel.Notifications.NotificationStream stream)
        {
            // Unlike Refresh, this goes through the public setters. Each one marks the object
            // dirty and raises its notification, so IsDirty is true afterwards. Id, component and
            // times are not copied.
            Name = stream.Name;
            Description = stream.Description;
            Disable = stream.Disable;
            // A null list from the cache stays null, and conversion may drop SMTP entries that
            // cannot be resolved.
            StreamCollectors = stream.StreamCollectors == null
                                   ? null
                                   : ObjectModelToSdkStreamCollectors(stream.StreamCollectors);
        }
        
        /// <summary>
        /// Writes stream properties to the JALDERIA SDK object.
        /// </summary>
        /// <param name="stream">JALDERIA stream object.</param>
        protected abstract void OnUpdateStreamProperties(ObjectModel.Notifications.NotificationStream stream);

        /// <summary>
        ///   Copies object model stream properties to the current object.
        /// </summary>
        /// <param name="stream">Object model stream.</param>
        protected abstract void OnRefreshStreamProperties(ObjectModel.Notifications.NotificationStream stream);
        #endregion
    }
}
