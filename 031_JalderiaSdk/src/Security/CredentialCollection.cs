/*
 * Keeps an in-memory list of Credential objects, guarded by the base Latch, in step with the
 * infrastructure's CredentialManager. Public Add and Remove change the backing store and the list
 * together, while AddInternal and RemoveInternal touch only the list. Refresh rebuilds the list
 * from CredentialManager.EnumCredentials. A credential is identified by its CredentialType plus
 * its Host, and Add replaces any entry with the same pair. Every list change made outside Refresh
 * raises a CollectionChanged notification after Latch is released, so handlers do not run while
 * the lock is held.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory;
using Jalderia.Base;
using Jalderia.Common.Security;
using CredentialType = Jalderia.Common.Security.JalderiaCredentialType;

namespace Jalderia.Sdk.Security
{
    /// <summary>
    /// Represents collection of credentials defined at infrastructure.
    /// </summary>
    public class CredentialCollection : InfrastructureCollection<Credential>
    {
        /// <summary>
        /// Constructor of credential collection.
        /// </summary>
        /// <param name="infrastructure">Infrastructure value.</param>
        public CredentialCollection(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        /// <summary>
        /// Adds credential to infrastructure.
        /// </summary>
        /// <param name="credential">Credential value.</param>
        public override void Add(Credential credential)
        {
            Credential found;

            try
            {
                // Search, replacement and append all happen under one Latch hold, so no other
                // thread can insert an entry with the same type and host between the search and
                // the append.
                lock (Latch)
                {
                    // find and remove overridable credential
                    found = List.FirstOrDefault(credential1 => ((credential1.CredentialType == credential.CredentialType) && (string.Compare(credential1.Host, credential.Host, true) == 0)));

                    // The match uses CredentialType and a case-insensitive Host, so an existing
                    // entry for host "ServerA" is replaced by a new one of the same type for
                    // "servera"; only the first match is taken.
                    if (found != null)
                    {
                        // The old entry leaves the list before credential.Add runs, so if that
                        // call throws, neither the old credential nor the new one stays in the
                        // list and no notification is raised.
                        List.Remove(found);
                    }

                    // add new credential
                    credential.Add();

                    List.Add(credential);

                    Infrastructure.TraceSource.TraceMessage(
                        TraceEventType.Information,
                        "new credential has been added to the infrastructure, credential host:{0}, type:{1}",
                        credential.Host,
                        credential.CredentialType);
                }

                // A replacement is reported only as an Add of the new credential, with no separate
                // Remove for the entry it displaced.
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, credential));
            }
            catch (Exception e)
            {
                // Any failure, whether from the store or from the list work, is traced with the
                // requested host and type and then rethrown unchanged.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add credential to the infrastructure, credential host:{0}, type:{1}", credential.Host, credential.CredentialType);
                throw;
            }
        }

        /// <summary>
        /// Removes credential.
        /// </summary>
        /// <param name="credential">Credential value.</param>
        /// <returns>True, if credential has been removed otherwise false.</returns>
        public override bool Remove(Credential credential)
        {
            try
            {
                // The store is changed first, so if DeleteCredential throws, the list is left
                // untouched and the exception is traced and rethrown.
                this.Infrastructure.CredentialManager.DeleteCredential(credential.Host, credential.CredentialType);

                Infrastructure.TraceSource.TraceMessage(
                    TraceEventType.Information,
                    "credential has been removed from the directory, credential host:{0}, type:{1}",
                    credential.Host,
                    credential.CredentialType);

                bool removed;

                lock (Latch)
                {
                    // A false result here still follows a completed store deletion, for example
                    // when the object was never in the list.
                    removed = List.Remove(credential);
                }

                if (removed)
                {
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, credential));
                }

                return removed;
            }
            catch (Exception e)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove credential host:{0}, type:{1}", credential.Host, credential.CredentialType);
                throw;
            }
        }

        /// <summary>
        /// Refreshes the entire credential collection.
        /// </summary>
        public override void Refresh()
        {
            // The whole merge runs under Latch, so readers never see a half-synchronised list, and
            // no change notifications are raised for it.
            lock (Latch)
            {
                var jalderiaCredentials = this.Infrastructure.CredentialManager.EnumCredentials();

                // Each store entry either updates the list entry with the same host and
                // credentialType or becomes a new Credential. The hosts are compared with ==, so
                // the comparison is case-sensitive. For example, store {A, B} against list {B, C}
                // updates B and adds A, and C is removed below, leaving a count of 2.
                foreach (JalderiaCredential jalderiaCredential in jalderiaCredentials)
                {
                    if (
                        List.Any(
                            cred =>
                            cred.Host == jalderiaCredential.host
                            && cred.CredentialType == jalderiaCredential.credentialType))
                    {
                        // The existing Credential object is kept and given the new
                        // JalderiaCredential, so references that callers hold still point at the
                        // list entry.
                        List.First(
                                cred =>
                                cred.Host == jalderiaCredential.host
                                && cred.CredentialType == jalderiaCredential.credentialType)
                                .JalderiaCredential = jalderiaCredential;
                    }
                    else
                    {
                        var credential = new Credential(this.Infrastructure) { JalderiaCredential = jalderiaCredential };

                        List.Add(credential);
                    }
                }

                // remove deleted credentials
                var dirCred =
                    List.Where(
                        el =>
                        jalderiaCredentials.All(
                            cred => !(cred.host == el.Host && cred.credentialType == el.CredentialType)))
                        .ToList();

                // The loop walks the materialised dirCred, because removing from List while
                // enumerating a live Where query over it would throw.
                foreach (var cred in dirCred)
                {
                    List.Remove(cred);
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "credential collection has been initialized, credential count:{0}", List.Count);
            }
        }

        /// <summary>
        /// Clears and removes the entire credential collection.
        /// </summary>
        public override void Clear()
        {
            // try to remove credentials
            foreach (Credential credential in List.ToList())
            {
                // The loop walks a copy because Remove changes List. Each Remove deletes from the
                // store and raises its own Remove notification. Failures are swallowed so the loop
                // moves on, and Remove can take Latch again because the Monitor-based lock is
                // re-entrant on the same thread.
                try
                {
                    lock (Latch)
                    {
                        Remove(credential);
                    }
                }
                catch
                {
                }
            }

            // clear the whole collection (regardless the success)
            List.Clear();
            // The list is emptied even for credentials whose store deletion failed, and listeners
            // get one Reset after the per-item Remove events.
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Finds a specific credential in the collection.
        /// </summary>
        /// <param name="credentialType">Credential type.</param>
        /// <param name="host">Credential host.</param>
        /// <returns>Found credential; null otherwise.</returns>
        public Credential FindCredential(CredentialType credentialType, string host)
        {
            // Applies the same rule as Add, type plus case-insensitive host, over the collection's
            // own enumeration, and returns null when nothing matches, as in an empty collection.
            return this.FirstOrDefault(credential => credential.CredentialType == credentialType && String.Compare(credential.Host, host, true) == 0);
        }

        /// <summary>
        /// Internal method for add only.
        /// </summary>
        /// <param name="cred">Wrapper structure of JALDERIA Credential type.</param>
        internal void AddInternal(JalderiaCredential cred)
        {
            Credential credential;

            try
            {
                // Wraps the given JalderiaCredential without touching the store, and the append
                // below has no duplicate check, unlike Add.
                credential = new Credential(this.Infrastructure, cred);

                lock (Latch)
                {
                    List.Add(credential);
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new credential has been added to the local collection, credential host:{0}, type:{1}", credential.Host, credential.CredentialType);
                }

                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, credential));
            }
            catch (Exception e)
            {
                // The trace reads the raw cred fields because credential is not built if the
                // constructor throws.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot add credential to the local collection, credential host:{0}, type:{1}", cred.host, cred.credentialType);
                throw;
            }
        }

        /// <summary>
        /// Internal method for remove only.
        /// Removes credential from the collection.
        /// </summary>
        /// <param name="cred">Credential to be removed from collection.</param>
        /// <returns>True, if credential has been removed otherwise false.</returns>
        internal bool RemoveInternal(Credential cred)
        {
            try
            {
                bool removed;

                lock (Latch)
                {
                    removed = List.Remove(cred);
                }

                if (removed)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "credential has been removed to the local collection, credential host:{0}, type:{1}", cred.Host, cred.CredentialType);
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, cred));
                }
                else
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "credential hasn't been removed from the local collection, credential host:{0}, type:{1}", cred.Host, cred.CredentialType);
                }

                return removed;
            }
            catch (Exception e)
            {
                // Any exception ends in false rather than a rethrow. With a null cred nothing is
                // traced, since no host or type is available.
                if (cred != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, e, "cannot remove credential from local collection, host:{0}, type:{1}", cred.Host, cred.CredentialType);
                }

                return false;
            }
        }
    }
}
