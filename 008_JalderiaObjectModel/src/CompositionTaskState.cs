/*
 * Holds a task's state, result status, hierarchy level and autonomy flag as public fields, and
 * compares two instances by value across all four of them. Instances are serializable, and the
 * autonomy flag may be missing from a serialized stream without breaking deserialization.
 */
using System;
using System.Runtime.Serialization;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class CompositionTaskState
    {
        #region Constructors

        public CompositionTaskState(TaskState taskState, TaskResultStatus taskResultStatus, int hierarchyLevel, bool isAutonomous)
        {
            TaskState = taskState;
            TaskResultStatus = taskResultStatus;
            HierarchyLevel = hierarchyLevel;
            IsAutonomous = isAutonomous;
        }

		/// <summary>
		/// Parameterless and internal, so code outside the assembly has to supply all four values
		/// through the public constructor.
		/// </summary>
		internal CompositionTaskState()
		{
			
		}

        #endregion

        #region Properties

        public TaskState TaskState;
        public TaskResultStatus TaskResultStatus;
        public int HierarchyLevel;

        /// <summary>
        /// Marked optional so that a stream lacking this field still deserializes, and the field
        /// then keeps its default of false.
        /// </summary>
        [OptionalField]
        public bool IsAutonomous;
        #endregion

        #region Public methods

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact type, so an instance of a derived class never equals a
            // CompositionTaskState, even when every field matches.
            if (obj.GetType() != typeof(CompositionTaskState))
            {
                return false;
            }

            return Equals((CompositionTaskState)obj);
        }

        public bool Equals(CompositionTaskState other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Equals(other.TaskState, TaskState) && Equals(other.TaskResultStatus, TaskResultStatus) &&
                Equals(other.HierarchyLevel, HierarchyLevel) && Equals(other.IsAutonomous, IsAutonomous);
        }

        public override int GetHashCode()
        {
            // IsAutonomous is left out of the hash, which still keeps the contract: objects that
            // are equal under Equals agree on these three fields and so hash alike.
            return (TaskState.GetHashCode() * 397) ^ TaskResultStatus.GetHashCode() ^ HierarchyLevel.GetHashCode();
        }

        #endregion
    }
}
