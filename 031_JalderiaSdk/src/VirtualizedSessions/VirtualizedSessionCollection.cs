/*
 * Keeps the infrastructure's list of virtualized sessions in step with what the virtualization
 * hosts report. Refresh runs under Latch and asks each computer holding the Virtualization role
 * for its sessions. It updates matching objects in place, adds new ones, and then removes any
 * whose id no host reported. Identity is the session id, so existing VirtualizedSession objects
 * survive a refresh and keep their cached lookups.
 */
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.ObjectModel.Esx.Agent;
using Jalderia.Sdk.Directory;
using Jalderia.Sdk.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Jalderia.Sdk.VirtualizedSessions
{
    public sealed class VirtualizedSessionCollection : InfrastructureObservableCollection<VirtualizedSession>
    {
        internal VirtualizedSessionCollection(Infrastructure infrastructure)
            : base(infrastructure)
        {
        }

        public override void Refresh()
        {
            lock (Latch)
            {
                // Only computers whose roles contain the Virtualization role id are queried. If
                // there are none, every held session is removed.
                IEnumerable<Computer> nfsHosts = Infrastructure.Computers.Where(x => x.Roles.ContainsById(Jalderia.Base.ComputerRoleId.Virtualization));
                var sessionIds = new List<Guid>();

                foreach (var host in nfsHosts)
                {
                    var provServ = (INfsVirtualizer)host.ComponentManager.GetComponent(JalderiaComponentFlag.Virtualization);
                    IEnumerable<VirtualizationInfo> vInfos = provServ.EnumerateSessions();

                    foreach (VirtualizationInfo vInfo in vInfos)
                    {
                        // Ids are collected across all hosts. An id reported twice updates the
                        // same object twice, and the later record wins.
                        sessionIds.Add(vInfo.sessionId);

                        VirtualizedSession vSession = List.FirstOrDefault(x => x.Id == vInfo.sessionId);
                        if (vSession != null)
                        {
                            vSession.Update(vInfo);
                        }
                        else
                        {
                            // New objects take the reporting host's Infrastructure.
                            List.Add(new VirtualizedSession(host.Infrastructure, vInfo));
                        }
                    }
                }

                // Worked case: if the list holds A and B and the hosts report B and C, then B is
                // updated, C is added and A is removed, leaving two sessions. ToArray materializes
                // the matches first, so removing items does not change the sequence being
                // enumerated.
                VirtualizedSession[] toRemove = List.Where(x => !sessionIds.Contains(x.Id)).ToArray();
                foreach (var item in toRemove)
                {
                    List.Remove(item);
                }

                Infrastructure.TraceSource.TraceMessage(System.Diagnostics.TraceEventType.Information,
                    "virtualization session collection has been initialized, session count:{0}", List.Count);
            }
        }

        /// <summary>
        /// Rejects null before locking. No duplicate check is made, so adding a session whose id is
        /// already present gives two entries.
        /// </summary>
        internal void Add(VirtualizedSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            lock (Latch)
            {
                List.Add(session);
            }
        }

    }
}
