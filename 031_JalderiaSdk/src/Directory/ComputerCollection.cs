/*
 * Keeps an in-memory list of Computer objects in step with the computers known to
 * Infrastructure.ComputerManager. The public add and remove members call the manager (or
 * computer.Add) first, then change the local list under the shared Latch lock and trace the
 * outcome. Some of them also raise collection-changed notifications. The internal members change
 * only the local list. LocalComputer and AdminServer ask the manager for a computer's info, find
 * the matching entry by id, and append a new entry when none exists. Refresh rebuilds the list
 * from the manager's enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Jalderia.Sdk;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Tasks;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory
{
    public class ComputerCollection : InfrastructureCollection<Computer>
    {
        /// <summary>
        /// Cached result of LocalComputer. It stays null while GetLocalComputer returns false, so
        /// each later read asks the manager again until a computer is found.
        /// </summary>
        private Computer localComputer;

        internal ComputerCollection(Infrastructure infrastructure)
            : base (infrastructure)
        {

        }

        public Computer LocalComputer
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the field is set, and
                // the inner test keeps two racing threads from both creating and appending an
                // entry.
                if (localComputer == null)
                {
                    lock (Latch)
                    {
                        if (localComputer == null)
                        {
                            JalderiaComputerInfo computerInfo;

                            if (Infrastructure.ComputerManager.GetLocalComputer(out computerInfo))
                            {
                                // The lookup goes through Infrastructure.Computers rather than
                                // this. Only when no id matches is a new Computer built from the
                                // manager's info appended here, and no collection-changed
                                // notification is raised for it.
                                localComputer = Infrastructure.Computers.FirstOrDefault(computer1 => computer1.Id == computerInfo.id);

                                if (localComputer == null)
                                {
                                    localComputer = new Computer(Infrastructure)
                                    {
                                        ComputerInfo = computerInfo
                                    };

                                    List.Add(localComputer);
                                }
                            }
                        }
                    }
                }

                return localComputer;
            }
        }

        /// <summary>
        /// Not cached: each read queries the manager again. It returns null when GetAdminComputer
        /// returns false.
        /// </summary>
        public Computer AdminServer
        {
            get
            {
                Computer adminServer = null;

                JalderiaComputerInfo computerInfo;

                if (Infrastructure.ComputerManager.GetAdminComputer(out computerInfo))
                {
                    // The first search runs without the lock for speed. It is repeated under Latch
                    // because another thread may have appended the same id in between, and
                    // appending it twice would leave duplicate ids.
                    adminServer = this.FirstOrDefault(computer1 => computer1.Id == computerInfo.id);
                    
                    if (adminServer == null)
                    {
                        lock (Latch)
                        {
                            adminServer = this.FirstOrDefault(computer1 => computer1.Id == computerInfo.id);

                            if (adminServer == null)
                            {
                                adminServer = new Computer(Infrastructure)
                                {
                                    ComputerInfo = computerInfo
                                };

                                List.Add(adminServer);
                            }
                        }
                    }
                }

                return adminServer;
            }
        }

        /// <summary>
        /// Updates existing entries by id, appends unknown ids, then drops entries the manager no
        /// longer reports. For example, local ids {1,2} and manager ids {2,3} leave 2 updated, 3
        /// appended and 1 removed. No collection-changed notifications are raised.
        /// </summary>
        public override void Refresh()
        {
            lock (Latch)
            {
                List<JalderiaComputerInfo> computerInfos = Infrastructure.ComputerManager.EnumComputers();

                foreach (JalderiaComputerInfo computerInfo in computerInfos)
                {
                    if (List.Any(c => c.Id == computerInfo.id))
                    {
                        List.First(c => c.Id == computerInfo.id).ComputerInfo = computerInfo;
                    }
                    else
                    {
                        List.Add(new Computer(Infrastructure)
                        {
                            ComputerInfo = computerInfo
                        });

                        Infrastructure.TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                            "new computer has been added on refreshing collection, computer id:{0}",
                            computerInfo.id);
                    } 
                }

                // The removals are collected with ToList before any Remove call, because removing
                // from List while the Where query still enumerates it would throw.
                List<Computer> removing = List.Where(el => computerInfos.All(c => c.id != el.Id)).ToList();

                foreach (Computer el in removing)
                {
                    List.Remove(el);
                }
            }
        }

        /// <summary>
        /// Adds the computer through the one-argument Add, then builds an install policy that
        /// targets it and lists the admin server among the policy's computers. The task is created
        /// from that policy.
        /// </summary>
        public void Add(Computer computer, out Task installationTask)
        {
            try
            {
                Add(computer);

                Policy policy = new InstallationPolicy(Infrastructure)
                {
                    Options = InstallationActions.Install,
                    Targets = new[] { computer }
                };

                policy.Computers.Add(Infrastructure.Computers.AdminServer);

                installationTask = Task.Create(policy);
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error,
                    ex,
                    "cannot add computer to the infrastructure, address:{0}",
                    computer.Address);

                throw;
            }
        }

        /// <summary>
        /// The duplicate check uses List.Contains, which relies on Computer equality (reference
        /// equality unless Equals is overridden), not on an id comparison.
        /// </summary>
        public override void Add(Computer computer)
        {
            try
            {
                lock (Latch)
                {
                    if (List.Contains(computer))
                        throw new InvalidOperationException(string.Format(
                            "computer has been already added to the infrastructure, computer name:{0}, id:{1}",
                            computer.MachineName,
                            computer.Id));

                    // computer.Add runs before the append, so if it throws the list is left
                    // unchanged and the exception reaches the catch below.
                    computer.Add();

                    List.Add(computer);

                    Infrastructure.TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                        "new computer has been added to the infrastructure, address:{0}, id:{1}",
                        computer.Address,
                        computer.Id);
                }

                // Raised after the lock is released, so handlers do not run while Latch is held.
                NotifyCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, computer));
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error,
                    ex,
                    "cannot add computer to the infrastructure, address:{0}",
                    computer.Address);

                throw;
            }
        }

        /// <summary>
        /// Each computer is removed from the manager forcibly, and failures are swallowed so the
        /// rest still get processed. The list is then cleared and Reset raised even if some manager
        /// removals failed.
        /// </summary>
        public override void Clear()
        {
            lock (Latch)
            {
                // Iterates over a snapshot so the enumeration is independent of the List.Clear
                // that follows.
                foreach (Computer computer in List.ToList())
                {
                    try { Infrastructure.ComputerManager.RemoveComputer(computer.Id, ComputerRemovalOptions.Forcibly); }
                    catch { }
                }

                List.Clear();

                NotifyCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// The manager removal comes first. If it throws, the local list is untouched and the
        /// exception is rethrown after tracing. Unlike the one-argument overload, this method
        /// raises no collection-changed notification.
        /// </summary>
        public bool Remove(Computer computer, ComputerRemovalOptions options)
        {
            try
            {
                Infrastructure.ComputerManager.RemoveComputer(computer.Id, options);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                    "computer has been removed with options:{0}, name:{1}, id:{2}",
                    options,
                    computer.MachineName,
                    computer.Id);

                lock (Latch)
                {
                    return List.Remove(computer);
                }
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error,
                    ex,
                    "cannot remove computer from infrastructure, name:{0}, id:{1}",
                    computer.MachineName, 
                    computer.Id);

                throw;
            }
        }

        /// <summary>
        /// Always removes forcibly through the manager. The Remove notification is raised only when
        /// the computer was actually in the local list.
        /// </summary>
        public override bool Remove(Computer computer)
        {
            try
            {
                Infrastructure.ComputerManager.RemoveComputer(computer.Id, ComputerRemovalOptions.Forcibly);

                Infrastructure.TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                    "computer has been removed forcibly, name:{0}, id:{1}",
                    computer.MachineName,
                    computer.Id);

                bool removed;

                lock (Latch)
                {
                    removed = List.Remove(computer);
                }

                if (removed)
                {
                    NotifyCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, computer));
                }

                return removed;
            }
            catch (Exception ex)
            {
                Infrastructure.TraceSource.TraceException(TraceEventType.Error,
                    ex,
                    "cannot remove computer from infrastructure, name:{0}, id:{1}",
                    computer.MachineName,
                    computer.Id);

                throw;
            }
        }

        /// <summary>
        /// Changes only the local list and takes no lock. The new Computer is built up front so its
        /// name and id are available for both trace messages. A known id is refreshed in place with
        /// a Warning trace and no notification. An unknown id is appended and raises Add.
        /// </summary>
        internal void AddInternal(JalderiaComputerInfo computerInfo)
        {
            Computer newComputer = new Computer(Infrastructure, computerInfo);

            if (List.Any(c => c.Id == computerInfo.id))
            {
                List.First(c => c.Id == computerInfo.id).RefreshInternal(computerInfo);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Warning,
                    "computer exist at local collection yet. computer has been refreshed at the local collection, computer name:{0}, id:{1}", 
                    newComputer.MachineName, 
                    newComputer.Id);
            }
            else
            {
                List.Add(newComputer);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, 
                    "new computer has been added to the local collection, computer name:{0}, id:{1}", 
                    newComputer.MachineName, 
                    newComputer.Id);
                
                NotifyCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, newComputer));
            }
        }

        /// <summary>
        /// Removes from the local list only, and reports failure as false instead of throwing. With
        /// a null computer, List.Remove returns false, the Error trace then throws when reading
        /// MachineName, and the catch returns false without tracing.
        /// </summary>
        internal bool RemoveInternal(Computer computer)
        {
            bool removed;
            
            try
            {
                lock (Latch)
                {
                    removed = List.Remove(computer);
                }
            
                if (removed)
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                        "computer has been removed from the local collection, computer name:{0}, id:{1}",
                        computer.MachineName,
                        computer.Id);

                    NotifyCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, computer));
                }
                else
                {
                    Infrastructure.TraceSource.TraceMessage(TraceEventType.Error,
                        "computer hasn't been removed from the local collection, computer name:{0}, id:{1}",
                        computer.MachineName, 
                        computer.Id);
                }

                return removed;
            }
            catch (Exception ex)
            {
                if (computer != null)
                {
                    Infrastructure.TraceSource.TraceException(TraceEventType.Error,
                        ex,
                        "cannot remove computer from local collection, name:{0}, id:{1}",
                        computer.MachineName,
                        computer.Id);
                }

                return false;
            }
        }

        /// <summary>
        /// Maps to createDeinstallationTask true and uninstall false.
        /// </summary>
        public bool RemoveComputersWithDeinstallation(
            IEnumerable<Computer> computers)
        {
            return RemoveComputers(computers, true, false);
        }

        /// <summary>
        /// Maps to uninstall true and createDeinstallationTask false.
        /// </summary>
        public bool RemoveComputersWithPreparing(
            IEnumerable<Computer> computers)
        {
            return RemoveComputers(computers, false, true);
        }

        /// <summary>
        /// Both flags false, which the trace below reports as "forcibly".
        /// </summary>
        public bool RemoveComputersForcibly(IEnumerable<Computer> computers)
        {
            return RemoveComputers(computers, false, false);
        }

        /// <summary>
        /// Sends all ids to the manager in one call, then removes each computer locally. The
        /// sequence is enumerated several times (id list, traces, loop), so a lazy sequence is
        /// re-evaluated each time. No collection-changed notifications are raised.
        /// </summary>
        internal bool RemoveComputers(
            IEnumerable<Computer> computers, 
            bool createDeinstallationTask,
            bool uninstall)
        {
            try
            {
                Infrastructure.ComputerManager.RemoveComputer(
                                computers.Select(c => c.Id).ToList(), uninstall, createDeinstallationTask);

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information,
                    "computers has been removed {0}, names:{1}, ids:{2}",
                    createDeinstallationTask ? "with deinstallation task" : uninstall ? "with preparing computer to deinstallation" : "forcibly",
                    computers.Select(c => c.MachineName),
                    computers.Select(c => c.Id));

                lock (Latch)
                {
                    // Starts true and ANDs in each result, so the method returns true only if
                    // every computer was present locally. An empty sequence returns true.
                    bool isRemoved = true;

                    foreach (Computer computer in computers)
                    {
                        isRemoved &= List.Remove(computer);
                    }

                    return isRemoved;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the manager call or local removal is traced with all names
                // and ids and rethrown. Local removals made before the failure are not undone.
                Infrastructure.TraceSource.TraceException(TraceEventType.Error,
                    ex,
                    "cannot remove one or several computers from infrastructure, names:{0}, ids:{1}", 
                        computers.Select(c => c.MachineName),
                        computers.Select(c => c.Id));

                throw;
            }
        }
    }
}
