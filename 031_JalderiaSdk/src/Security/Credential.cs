/*
 * Wraps a JalderiaCredential record with dirty tracking and property-change notifications, and
 * keeps it in step with the infrastructure's CredentialManager. Setters change the record and set
 * IsDirty. Add and Update both go through SetCredential, which writes only when dirty, then reads
 * the record back and clears the flag. Refresh replaces the local record with the stored one
 * looked up by host and credential type, discarding unsaved edits. The JalderiaCredential setter
 * and RefreshInternal swap in a whole record, mark the object clean and raise notifications.
 */
using System;
using System.Diagnostics;
using Jalderia.Base;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using CredentialType = Jalderia.Common.Security.JalderiaCredentialType;

namespace Jalderia.Sdk.Security
{
    /// <summary>
    /// A saved login for a host, backed by the credential storage; every field access is locked on
    /// SyncRoot.
    /// </summary>
    public class Credential : DirectoryObject
    {
        /// <summary>
        /// When set, SetCredential stores the credential against this computer's Id instead of
        /// through the single-argument overload.
        /// </summary>
        private readonly Computer computer;

        private JalderiaCredential jalderiaCredential;

        /// <summary>
        /// Runs once before the type is first used, so AddRaisedProperties is called for Credential
        /// before any instance raises notifications.
        /// </summary>
        static Credential()
        {
            AddRaisedProperties(typeof(Credential));
        }

        public Credential(Infrastructure infrastructure, CredentialType credentialType, Computer computer)
            : this(infrastructure, credentialType)
        {
            this.computer = computer;
        }

        /// <summary>
        /// Only the credential type is filled in; host, domain and user stay unset until assigned,
        /// and nothing is stored until Add or Update runs.
        /// </summary>
        public Credential(Infrastructure infrastructure, CredentialType credentialType)
            : base(infrastructure)
        {
            jalderiaCredential = new JalderiaCredential {
                credentialType = credentialType
            };
        }

        /// <summary>
        /// Leaves the inner credential null; members read through it fail until JalderiaCredential
        /// is assigned.
        /// </summary>
        internal Credential(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        internal Credential(Infrastructure infrastructure, JalderiaCredential cred)
            : base(infrastructure)
        {
            jalderiaCredential = cred;
        }

        [RaisedProperty]
        public virtual string Host
        {
            get
            {
                lock (SyncRoot)
                {
                    return jalderiaCredential.host;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    jalderiaCredential.host = value;
                    IsDirty = true;
                }

                // The change event is raised outside the lock so handlers cannot block other
                // threads on SyncRoot.
                NotifyPropertyChanged("Host");
            }
        }

        [RaisedProperty]
        public CredentialType CredentialType
        {
            get
            {
                lock (SyncRoot)
                {
                    return jalderiaCredential.credentialType;
                }
            }
        }

        [RaisedProperty]
        public string Domain
        {
            get
            {
                lock (SyncRoot)
                {
                    return jalderiaCredential.domain;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    jalderiaCredential.domain = value;
                    IsDirty = true;
                }

                NotifyPropertyChanged("Domain");
            }
        }

        [RaisedProperty]
        public string UserName
        {
            get
            {
                lock (SyncRoot)
                {
                    return jalderiaCredential.userName;
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    jalderiaCredential.userName = value;
                    IsDirty = true;
                }

                NotifyPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Write-only and not marked RaisedProperty, so setting it marks the object dirty but
        /// raises no change notification.
        /// </summary>
        public string Password
        {
            set
            {
                lock (SyncRoot)
                {
                    jalderiaCredential.password = value;
                    IsDirty = true;
                }
            }
        }

        [RaisedProperty]
        public DateTime ModificationTime
        {
            get
            {
                lock (SyncRoot)
                {
                    return jalderiaCredential.modificationTs;
                }
            }
        }

        internal JalderiaCredential JalderiaCredential
        {
            get
            {
                lock (SyncRoot)
                {
                    return jalderiaCredential;
                }
            }

            // Replacing the whole record clears IsDirty, so a following Update writes nothing
            // until a setter runs again; NotifyChangedProperties is called after the lock is
            // released.
            set
            {
                lock (SyncRoot)
                {
                    jalderiaCredential = value;
                    IsDirty = false;
                }

                NotifyChangedProperties();
            }
        }

        /// <summary>
        /// Always returns true; failures surface as exceptions rethrown from SetCredential.
        /// </summary>
        public override bool Update()
        {
            SetCredential();
            return true;
        }

        public override void Refresh()
        {
            try
            {
                lock(SyncRoot)
                {
                    // A record still at the default modification time is treated as disconnected,
                    // and the public constructors leave it there. ModificationTime, Host and
                    // CredentialType lock SyncRoot again, which Monitor allows on the same thread.
                    if (ModificationTime == default(DateTime))
                    {
                        throw new InvalidOperationException(
                            String.Format(
                                "Cannot read credential from the credential storage, object is disconnected, host:{0}, type:{1}",
                                Host, CredentialType));
                    }

                    // Only host and credential type are set; they act as the lookup key that
                    // GetCredential fills in by reference.
                    var cred = new JalderiaCredential
                               {
                                   host = Host,
                                   credentialType = CredentialType
                               };
                    if (!Infrastructure.CredentialManager.GetCredential(ref cred))
                    {
                        throw new InvalidOperationException(
                            String.Format(
                                "Cannot read credential from the credential storage, object is not found, host:{0}, type:{1}",
                                Host, CredentialType));
                    }

                    jalderiaCredential = cred;

                    // Unsaved edits are dropped with only this trace, and the flag is cleared so a
                    // later Update does not write the stored values back.
                    if (IsDirty)
                    {
                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                                                 "policy rule data has been read from the credential storage, all changes are discarded, host:{0}, type:{1}",
                                                 Host, CredentialType);
                        IsDirty = false;
                    }
                }

                NotifyChangedProperties();
            }
            catch (Exception ex)
            {
                // Any failure, including the two checks above, is traced with host and type and
                // rethrown.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
                                           "cannot refresh credential, host:{0}, type:{1}",
                                           Host, CredentialType);
                throw;
            }
        }

        internal override void Add()
        {
            // Adding and updating share SetCredential, so Add also writes nothing for an object
            // that is not dirty.
            SetCredential();
        }

        internal void RefreshInternal(JalderiaCredential cred)
        {
            try
            {
                lock(SyncRoot)
                {
                    // Assigning through the JalderiaCredential property clears IsDirty and raises
                    // notifications; the inner lock is on the same SyncRoot and simply re-enters.
                    JalderiaCredential = cred;
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                                         "credential has been refreshed at the local collection, credential host:{0}, type:{1}",
                                         cred.host, cred.credentialType);
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
                                           "cannot refresh credential data at local collection, credential host name:{0}, type:{1}",
                                           Host, CredentialType);
                throw;
            }
        }

        private void SetCredential()
        {
            try
            {
                lock(SyncRoot)
                {
                    // Only dirty objects are written; the else branch just traces that nothing
                    // changed.
                    if (IsDirty)
                    {
                        var cred = jalderiaCredential;
                        if (computer != null)
                        {
                            Infrastructure.CredentialManager.SetCredential(cred, computer.Id);
                        }
                        else
                        {
                            Infrastructure.CredentialManager.SetCredential(cred);
                        }

                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                                                 "credential has been written to the credential storage, all changes are saved, host:{0}, type:{1}",
                                                 Host, CredentialType);

                        // The written record is read back into cred and becomes the local copy, so
                        // fields filled by the storage, such as modificationTs, can reach this
                        // object before IsDirty is cleared.
                        Infrastructure.CredentialManager.GetCredential(ref cred);
                        jalderiaCredential = cred;
                        IsDirty = false;
                    }
                    else
                    {
                        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                                                 "credential has not been written because the object is not changed, host:{0}, type:{1}",
                                                 Host, CredentialType);
                    }
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex,
                                           "cannot write credential to the credential storage, policy rule host:{0}, type:{1}",
                                           Host, CredentialType);
                throw;
            }
        }
    }
}
