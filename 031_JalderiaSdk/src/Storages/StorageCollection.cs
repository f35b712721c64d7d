/*
 * Mirrors the storages known to the infrastructure's storage manager as Storage objects, raising a
 * collection-changed event for each change. Public Add and Remove act on the server and then on
 * the list, tracing and rethrowing failures. Clear removes storage by storage and then resets.
 * Refresh pulls the server list and reconciles it through AddInternal and RemoveInternal, which
 * touch only the local list and never call the server. Storages are matched by id during refresh,
 * so existing objects are updated rather than replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;

using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Sdk.Directory;

namespace Jalderia.Sdk.Storages
{
    public sealed class StorageCollection : InfrastructureCollection<Storage>
    {
        #region Constructors
        
        internal StorageCollection(Infrastructure infrastructure) : base(infrastructure)
        {
        }

        #endregion

        #region Methods

        public override void Add(Storage storage)
        {
            try
            {
                lock (Latch)
                {
                    // Checks run in order: null, storage from another infrastructure, then already
                    // listed (List.Contains). Any failure is traced, unless storage is null, and
                    // rethrown.
                    if (storage == null)
                    {
                        throw new ArgumentNullException("storage");
                    }
                    if (storage.Infrastructure != Infrastructure)
                    {
                        throw new ArgumentException("Can't add storage from other infrastructure");
                    }
                    if (List.Contains(storage))
                    {
                        throw new InvalidOperationException(String.Format("Storage has been already added to the infrastructure, storage name:{0}, id:{1}", storage.Name, storage.Id));
                    }

                    // storage.Add() runs before the list is touched, so if it throws the list is
                    // left as it was and no Add event is raised.
                    storage.Add();

                    List.Add(storage);
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, storage));
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new storage has been added to the infrastructure, storage name:{0}, id:{1}", new object[] { storage.Name, storage.Id });
                }
            }
            catch (Exception ex)
            {
                if (storage != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot add storage to the infrastructure, storage name:{0}", new object[] { storage.Name });
                }
                throw;
            }
        }

        public override void Clear()
        {
            // Snapshot copy because Remove changes List. Per-storage failures are ignored so the
            // rest are still tried. Each successful Remove raises its own Remove event. The final
            // Reset follows List.Clear, which also drops storages whose server removal failed.
            foreach (var storage in List.ToList())
            {
                try
                {
                    lock (Latch)
                    {
                        Remove(storage);
                    }
                }
                catch
                {
                }
            }

            List.Clear();
            NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        
        public override void Refresh()
        {
            lock (Latch)
            {
                var storageInfos = Infrastructure.StorageManager.EnumStorages();

                // Adds or updates storages coming in collection from server
                foreach (var storageInfo in storageInfos)
                {
                    // AddInternal throws if a storage's computer is not in
                    // Infrastructure.Computers or its medium type is not handled. That exception
                    // leaves Refresh, so later storages are not added and stale ones are not
                    // removed.
                    AddInternal(storageInfo);
                }

                // Removes storages having identifiers that are not contained in the collection
                var refinedList = List.Where(el => storageInfos.All(s => s.id != el.Id)).ToList();
                // Example: server ids {A,B} and list {B,C} give A added, B refreshed in place and
                // C removed with a Remove event.
                foreach (var storage in refinedList)
                {
                    RemoveInternal(storage);
                }
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "storage collection has been refreshed, storage count:{0}", new object[] { List.Count });
            }
        }
        
        public override Boolean Remove(Storage storage)
        {
            try
            {
                if (storage == null)
                {
                    throw new ArgumentNullException("storage");
                }

                // Removes a storage from server
                Infrastructure.StorageManager.RemoveStorage(storage.Id);
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "storage has been removed with name:{0}, id:{1}", new object[] { storage.Name, storage.Id });

                // Removes a storage from the collection
                Boolean removed;
                lock (Latch)
                {
                    // The server removal comes first, so if RemoveStorage throws the list keeps
                    // the storage. The Remove event is raised only when the storage was in the
                    // list, and outside the lock.
                    removed = List.Remove(storage);
                }

                if (removed)
                {
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, storage));
                }

                return removed;
            }
            catch (Exception ex)
            {
                if (storage != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot remove storage from infrastructure, name:{0}, id:{1}", new object[] { storage.Name, storage.Id });
                }
                throw;
            }
        }
                
        // Local route. Updates local collection only. Doesn't affect the server at all.
        internal void AddInternal(JalderiaStorageInfo storageInfo)
        {
            // Takes no lock itself; Refresh calls it while holding Latch. The Storage is built
            // before the id check, so for a known id the new object is discarded and the listed
            // one is refreshed instead.
            Storage storage;
            var computer = Infrastructure.Computers.FirstOrDefault(comp => comp.Id == storageInfo.computerId);
            if (computer == null)
            {
                // A storage whose computer is not registered cannot be built, since each Storage
                // type takes the computer in its constructor.
                throw new ApplicationException(String.Format("Computer {0} isn't registered in infrastructure", storageInfo.computerId));
            }

            switch (storageInfo.mediumType)
            {
                case JalderiaStorageMediumType.Disk:
                    storage = new DiskStorage(computer, storageInfo);
                    break;
                    
                case JalderiaStorageMediumType.Esx:
                    storage = new EsxStorage(computer, storageInfo);
                    break;
                    
                case JalderiaStorageMediumType.Network:
                    storage = new NetworkStorage(computer, storageInfo);
                    break;
                    
                // These medium types throw, as does any other type in the default branch, so such
                // storage records are never listed.
                case JalderiaStorageMediumType.Sequential:
                case JalderiaStorageMediumType.StrictSequential:
                case JalderiaStorageMediumType.Tape:
                    throw new NotImplementedException(String.Format("Storage of {0} type is not yet implemented", storageInfo.mediumType));

                case JalderiaStorageMediumType.Generic:
                    storage = new GenericStorage(computer, storageInfo, false);
                    break;

                default:
                    throw new NotSupportedException(String.Format("Storage of {0} type is not supported", storageInfo.mediumType));
            }

            // Adds or updates a storage
            if (List.Any(s => s.Id == storageInfo.id))
            {
                // Updating the existing object keeps references held elsewhere valid and raises no
                // collection event; only a new id raises Add.
                List.First(s => s.Id == storageInfo.id).RefreshInternal(storageInfo);
            }
            else
            {
                List.Add(storage);
                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "new storage has been added to the local collection, storage name:{0}, id:{1}", new object[] { storage.Name, storage.Id });
                NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, storage));
            }
        }
                
        /// <summary>
        /// Unlike Remove, never calls the server and never throws. A storage not in the list is
        /// traced as an error, and any exception is traced; both cases return false.
        /// </summary>
        internal Boolean RemoveInternal(Storage storage)
        {
            try
            {
                Boolean removed;
                lock (Latch)
                {
                    removed = List.Remove(storage);
                }
                if (removed)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "storage has been removed from the local collection, storage name:{0}, id:{1}", new object[] { storage.Name, storage.Id });
                    NotifyCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, storage));
                }
                else
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, "storage hasn't been removed from the local collection, storage name:{0}, id:{1}", new object[] { storage.Name, storage.Id });
                }
                
                return removed;
            }
            catch (Exception ex)
            {
                if (storage != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error, ex, "cannot remove storage from infrastructure, name:{0}, id:{1}", new object[] { storage.Name, storage.Id });
                }
                return false;
            }
        }
        #endregion
    }
}
