/*
 * Tracks the computers linked to one policy in the base class List, guarded by Latch. Add, Clear
 * and Remove edit that list and set IsDirty. Refresh rebuilds the list from the computer ids
 * stored in Policy.PolicyInfo, resolving each id through Infrastructure.Computers, and then clears
 * IsDirty.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.ObjectModel;
using Policy = Jalderia.Sdk.Directory.Policies.Policy;

namespace Jalderia.Sdk.Directory
{
    public class PolicyComputerCollection : InfrastructureCollection<Computer>
    {
        private readonly Policy policy;

        public PolicyComputerCollection( Policy policy )
            : base( policy.Infrastructure )
        {
            this.policy = policy;
        }

        public bool IsDirty { get; private set; }
        public Policy Policy => policy;

        public override void Add( Computer computer )
        {
            if ( computer == null )
            {
                throw new ArgumentNullException( "computer" );
            }

            lock ( Latch )
            {
                // A computer already present is not added twice, yet IsDirty is still set.
                if ( !List.Contains( computer ) )
                {
                    List.Add( computer );
                }

                IsDirty = true;
            }
        }

        public override void Clear()
        {
            lock ( Latch )
            {
                List.Clear();

                IsDirty = true;
            }
        }

        public override bool Remove( Computer computer )
        {
            if ( computer == null )
            {
                throw new ArgumentNullException( "computer" );
            }

            lock ( Latch )
            {
                bool result = List.Remove( computer );

                // Only a removal that found the computer marks the collection dirty.
                if ( result )
                {
                    IsDirty = true;
                }

                return result;
            }
        }

        public override void Refresh()
        {
            lock ( Latch )
            {
                if ( Policy.PolicyInfo.Computers != null )
                {
                    // Copied once so the same ids drive both the lookup loop and the removal pass
                    // below.
                    var computerIds = Policy.PolicyInfo.Computers.ToList();

                    foreach ( Guid computerId in computerIds )
                    {
                        Computer computer = Infrastructure.Computers.FirstOrDefault( c => c.Id == computerId );

                        if ( computer != null )
                        {
                            // An entry already held keeps its instance and only takes the fresh
                            // ComputerInfo, so callers holding that instance see the update.
                            if ( List.Any( c => c.Id == computer.Id ) )
                            {
                                List.First( c => c.Id == computer.Id ).ComputerInfo = computer.ComputerInfo;
                            }
                            else
                            {
                                List.Add( computer );
                            }
                        }
                        else
                        {
                            // An id with no matching infrastructure computer is logged and
                            // skipped. An entry with that id already in List stays, because the
                            // pass below only drops ids absent from the policy.
                            Infrastructure.TraceSource.TraceMessage(TraceEventType.Error,
                                "cannot parse linked policy computers, linked computer id:{0} is not found",
                                computerId );
                        }
                    }

                    // Gathered into a separate list first because removing from List while
                    // enumerating it would throw.
                    var notLinkedComputers =
                        List.Where( el => computerIds.All( p => p != el.Id ) ).ToList();

                    foreach ( Computer computer in notLinkedComputers )
                    {
                        List.Remove( computer );
                    }
                }
                else
                {
                    // No stored id list means the policy has no linked computers.
                    List.Clear();
                }

                // The list now mirrors the stored policy, so there is nothing unsaved to report.
                IsDirty = false;
            }
        }
    }
}
