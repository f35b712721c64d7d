/*
 * Mirrors the tasks attached to one policy. Refresh reloads the infrastructure task list and asks
 * the TaskManager for tasks whose ElementId equals the policy Id. It then updates or adds wrappers
 * matched by ActivityId and drops wrappers with no match, all under Latch. The internal Add
 * appends directly.
 */
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Sdk.Directory.Policies;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory
{
    public sealed class PolicyTaskCollection : InfrastructureObservableCollection<Task>
    {
        private readonly Policy policy;

        internal PolicyTaskCollection( Policy policy )
            : base( policy.Infrastructure )
        {
            this.policy = policy;
        }

        public Policy Policy => policy;

        public override void Refresh()
        {
            lock ( Latch )
            {
                //update task list
                Infrastructure.Tasks.Refresh();

                Base.SearchFilter filter = new Base.SearchFilter( (long) TaskField.ElementId,
                    Base.SearchFilterOperator.Equal,
                    Policy.Id );

                var tasks = Infrastructure.TaskManager.EnumTasks( filter, false ).ToList();

                foreach ( ObjectModel.Task task in tasks )
                {
                    // Matching is by ActivityId, so an existing wrapper keeps its identity; its
                    // Parent is cleared and its ObjectModelTask is swapped for the fresh one.
                    if ( List.Any( t => t.ActivityId == task.Id.ActivityId ) )
                    {
                        List.First( t => t.ActivityId == task.Id.ActivityId ).Parent = null;
                        List.First( t => t.ActivityId == task.Id.ActivityId ).ObjectModelTask = task;
                    }
                    else
                    {
                        List.Add( new Task( Infrastructure, null, task ) );
                    }
                }

                // Materialized before removal so List is not changed while it is being enumerated.
                var notRelevantTasks = List.Where( el => tasks.All( t => t.Id.ActivityId != el.ActivityId ) ).ToList();

                foreach ( Task task in notRelevantTasks )
                {
                    List.Remove( task );
                }

                Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "policy task collection has been initialized, tasks count:{0}", List.Count );
            }
        }

        /// <summary>
        /// There is no duplicate check here. A task added this way is dropped by the next Refresh
        /// unless the TaskManager returns it for this policy.
        /// </summary>
        internal void Add( Task task )
        {
            if ( task == null )
            {
                throw new System.ArgumentNullException( "task" );
            }

            lock ( Latch )
            {
                List.Add( task );
            }
        }
    }
}
