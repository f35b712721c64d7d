/*
 * Base for recovery commands, each fixed to one RecoveryCommandType by its constructor. Equals
 * handles null, other types and identity, then defers to the virtual EqualsCommand. Subclasses
 * extend EqualsCommand by calling the base first, so the Type match guards their casts.
 */
using System;

#pragma warning disable 1591

namespace Jalderia.ObjectModel.Physical.Recovery
{
    [Serializable]
    public abstract class RecoveryCommand
    {
        protected RecoveryCommand(RecoveryCommandType type)
        {
            Type = type;
        }

        public RecoveryCommandType Type { get; private set; }

        public override bool Equals(object obj)
        {
            var interestingObject = obj as RecoveryCommand;
            if(ReferenceEquals(interestingObject, null))
            {
                return false;
            }

            if(ReferenceEquals(this, interestingObject))
            {
                return true;
            }

            return EqualsCommand(interestingObject);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Returns a fragment without braces, such as "Type":"CopyData", so that subclasses can
            // wrap it in their own object.
            return String.Format("\"Type\":\"{0}\"", Type);
        }

        protected virtual bool EqualsCommand(RecoveryCommand other)
        {
            return Type == other.Type;
        }
    }
}
