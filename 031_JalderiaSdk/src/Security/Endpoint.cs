/*
 * Wraps a Jalderia.ObjectModel.Directory.Endpoint structure as an observable directory object. Its
 * properties read the wrapped fields under Latch; when set, they write the field, mark the object
 * dirty and raise a change notification. Add writes a dirty object to the directory through
 * EndpointsManager and then reloads it by the identifier the directory gives back. Update pushes
 * the current data, and Refresh discards local changes by reading the data back. An EndpointId of
 * Guid.Empty means there is no directory identity, and Refresh refuses to run then.
 * EndpointsCollection calls Add when an endpoint joins the collection and Refresh to resync
 * existing entries.
 */
using System;
using System.Diagnostics;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Security
{
    /// <summary>
    /// Represents endpoint in resource discovery system.
    /// </summary>
    public sealed class Endpoint : DirectoryObject
    {
        #region Constructor

        /// <summary>
        /// Endpoint constructor.
        /// </summary>
        /// <param name="infrastructure">Infrastructure.</param>
        public Endpoint(Infrastructure infrastructure)
            : base(infrastructure)
        {
            // Starts from a fresh structure, and nothing reaches the directory until Add runs on a
            // dirty object.
            endpoint = new Jalderia.ObjectModel.Directory.Endpoint();
        }

        /// <summary>
        /// Internal endpoint constructor.
        /// </summary>
        /// <param name="infrastructure">Infrastructure.</param>
        /// <param name="endpoint">Endpoint wrapper.</param>
        internal Endpoint(Infrastructure infrastructure, Jalderia.ObjectModel.Directory.Endpoint endpoint)
            : base(infrastructure)
        {
            // Keeps the given structure, already read from the directory, and does not set IsDirty
            // itself.
            this.endpoint = endpoint;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Static constructor.
        /// </summary>
        static Endpoint()
        {
            // Runs once before the type is first used and registers Endpoint with
            // InfrastructureObservableObject.AddRaisedProperties.
            InfrastructureObservableObject.AddRaisedProperties(typeof(Endpoint));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Description value.
        /// </summary>
        [RaisedProperty]
        public string Description
        {
            get 
            {
                string res;
                // Reads under Latch so that a Refresh replacing the structure on another thread is
                // not observed mid-way; every getter below does the same.
                lock (Latch)
                {
                    res = endpoint.Description;
                }

                return res;
            }
            set
            {
                // Any assignment, even of the same value, sets IsDirty, and that flag is what lets
                // Add write the object; every setter below follows this pattern.
                endpoint.Description = value;
                IsDirty = true;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// EndpointType value.
        /// </summary>
        [RaisedProperty]
        public EndpointType EndpointType
        {
            get
            {
                EndpointType res;
                lock (Latch)
                {
                    res = endpoint.EndpointType;
                }

                return res;
            }
            set
            {
                endpoint.EndpointType = value;
                IsDirty = true;
                NotifyPropertyChanged("EndpointType");
            }
        }

        /// <summary>
        /// Host value.
        /// </summary>
        [RaisedProperty]
        public string Host
        {
            get
            {
                string res;
                lock (Latch)
                {
                    res = endpoint.Host;
                }

                return res;
            }
            set
            {
                endpoint.Host = value;
                IsDirty = true;
                NotifyPropertyChanged("Host");
            }
        }

        /// <summary>
        /// Port value.
        /// </summary>
        [RaisedProperty]
        public long Port
        {
            get
            {
                long res;
                lock (Latch)
                {
                    res = endpoint.Port;
                }

                return res;
            }
            set
            {
                endpoint.Port = value;
                IsDirty = true;
                NotifyPropertyChanged("Port");
            }
        }
        
        /// <summary>
        /// EndpointId value.
        /// </summary>
        [RaisedProperty]
        public Guid EndpointId
        {
            get
            {
                Guid res;
                lock (Latch)
                {
                    res = endpoint.EndpointId;
                }

                return res;
            }
            // Internal, so only SDK code assigns identifiers; EndpointsCollection.Refresh sets it
            // when it builds objects from the directory listing.
            internal set
            {
                endpoint.EndpointId = value;
                IsDirty = true;
                NotifyPropertyChanged("EndpointId");
            }
        }
        
        /// <summary>
        /// Name of the endpoint.
        /// </summary>
        [RaisedProperty]
        public string Name
        {
            get
            {
                string res;
                lock (Latch)
                {
                    res = endpoint.Name;
                }

                return res;
            }
            // If Name is still null when Add runs, Add fills it from Host.
            internal set
            {
                endpoint.Name = value;
                IsDirty = true;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// CreationTime value.
        /// </summary>
        [RaisedProperty]
        public DateTime CreationTime
        {
            get
            {
                DateTime res;
                lock (Latch)
                {
                    res = endpoint.CreationTime;
                }

                return res;
            }
            internal set
            {
                endpoint.CreationTime = value;
                IsDirty = true;
                NotifyPropertyChanged("CreationTime");
            }
        }

        /// <summary>
        /// ModificationTime value.
        /// </summary>
        [RaisedProperty]
        public DateTime ModificationTime
        {
            get
            {
                DateTime res;
                lock (Latch)
                {
                    res = endpoint.ModificationTime;
                }

                return res;
            }
            internal set
            {
                endpoint.ModificationTime = value;
                IsDirty = true;
                NotifyPropertyChanged("ModificationTime");
            }
        }

        /// <summary>
        /// Internal endpoint structure.
        /// </summary>
        internal Jalderia.ObjectModel.Directory.Endpoint EndpointInfo
        {
            get
            {
                return this.endpoint;
            }

            // Used by RefreshInternal; unlike a plain field assignment, it also calls
            // NotifyChangedProperties so that listeners learn the data was swapped.
            private set
            {
                this.endpoint = value;
                this.NotifyChangedProperties();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates endpoint in directory.
        /// </summary>
        /// <returns>True, if endpoint has been updated otherwise false.</returns>
        public override bool Update()
        {
            // UpdateEndpoint receives the structure through a local passed by ref, and the method
            // returns true whenever that call returns without throwing.
            var endPoint = endpoint;
            Infrastructure.EndpointsManager.UpdateEndpoint(ref endPoint);

            return true;
        }

        /// <summary>
        /// Refreshes all endpoint data from the directory.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                lock (Latch)
                {
                    // Guid.Empty means the object has no directory identity to read back, so the
                    // method throws instead.
                    if (EndpointId == Guid.Empty)
                    {
                        throw new InvalidOperationException(string.Format("Cannot read endpoint from the directory, object is disconnected, host:{0}, type:{1}", Host, EndpointType));
                    }
                    
                    // A missing directory entry is reported as InvalidOperationException, and the
                    // local data is left as it was.
                    if (Infrastructure.EndpointsManager.GetEndpoint(EndpointId) == null)
                    {
                        throw new InvalidOperationException(string.Format("Cannot read endpoint from the directory, object is not found, host:{0}, type:{1}", Host, EndpointType));
                    }

                    // The field is replaced directly, so NotifyChangedProperties is not called
                    // here, unlike in RefreshInternal; any local edits are dropped.
                    this.endpoint = Infrastructure.EndpointsManager.GetEndpoint(EndpointId);

                    // IsDirty is reset only when there were edits, and the trace records that
                    // those edits were discarded.
                    if (IsDirty)
                    {
                        Infrastructure.TraceSource.TraceMessage(
                            TraceEventType.Information,
                            "endpoint data has been read from the directory, all changes are discarded, host:{0}, type:{1}",
                            this.Host,
                            this.EndpointType);

                        IsDirty = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Guard failures and directory errors are both traced with the host and type known
                // at that moment, then rethrown.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot refresh endpoint, host:{0}, type:{1}", this.Host, this.EndpointType);
                throw;
            }
        }

        /// <summary>
        /// Internal methods that adds new endpoint to the directory.
        /// </summary>
        internal override void Add()
        {
            try
            {
                lock (Latch)
                {
                    // The object is written only if a property was set since IsDirty was last
                    // cleared; otherwise only the trace below is produced.
                    if (IsDirty)
                    {
                        // A null Name defaults to Host, so a new endpoint with Host "srv01" and no
                        // Name is stored under the name "srv01".
                        if (endpoint.Name == null)
                        {
                            endpoint.Name = Host;
                        }

                        var endPoint = this.endpoint;
                        // AddEndpoint takes the structure by ref, and the EndpointId read from it
                        // afterwards is used to fetch the stored record.
                        this.Infrastructure.EndpointsManager.AddEndpoint(ref endPoint);

                        Infrastructure.TraceSource.TraceMessage(
                            TraceEventType.Information,
                            "endpoint has been written to the directory, all changes are saved, host:{0}, type:{1}",
                            this.Host,
                            this.EndpointType);

                        // Reloading replaces the local data with the directory's copy, so the
                        // object holds exactly what was stored under that EndpointId.
                        endPoint = Infrastructure.EndpointsManager.GetEndpoint(endPoint.EndpointId);
                        this.endpoint = endPoint;
                    }
                    else
                    {
                        Infrastructure.TraceSource.TraceMessage(
                            TraceEventType.Information,
                            "endpoint has not been written because the object is not changed, host:{0}, type:{1}",
                            this.Host,
                            this.EndpointType);
                    }
                }
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot write endpoint to the directory, endpoint host:{0}, type:{1}", this.Host, this.EndpointType);
                throw;
            }
        }

        /// <summary>
        /// Internal function refreshing internal endpoint structure.
        /// </summary>
        /// <param name="endp">Endpoint to be copied.</param>
        internal void RefreshInternal(Jalderia.ObjectModel.Directory.Endpoint endp)
        {
            try
            {
                lock (Latch)
                {
                    // Assigning through EndpointInfo raises NotifyChangedProperties while Latch is
                    // held.
                    EndpointInfo = endp;
                }

                // The trace reads endp directly and runs after the lock is released.
                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "endpoint has been refreshed at the local collection, endpoint host:{0}, type:{1}",
                    endp.Host,
                    endp.EndpointType);
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot refresh endpoint data, endpoint host name:{0}, type:{1}", this.Host, this.EndpointType);
                throw;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// The wrapped directory structure: every property reads or writes it, and Refresh, Add and
        /// RefreshInternal replace it.
        /// </summary>
        private Jalderia.ObjectModel.Directory.Endpoint endpoint;

        #endregion
    }
}
