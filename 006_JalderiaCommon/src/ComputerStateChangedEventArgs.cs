/*
 * Event payload for a computer's state change, with helpers testing whether a flag was set or
 * cleared by it.
 */
namespace Jalderia.Common
{
    using System;

    public class ComputerStateChangedEventArgs : EventArgs
    {
        public readonly Guid ComputerId;
        public readonly JalderiaComputerState StateBefore;
        public readonly JalderiaComputerState StateAfter;

        public ComputerStateChangedEventArgs(Guid computerId, JalderiaComputerState stateBefore, JalderiaComputerState stateAfter)
            : base()
        {
            ComputerId = computerId;
            StateBefore = stateBefore;
            StateAfter = stateAfter;
        }

        /// <summary>
        /// HasFlag needs all bits of state, and a zero state always yields false here since
        /// HasFlag(0) is true.
        /// </summary>
        public Boolean IsEntered(JalderiaComputerState state)
        {
            return !StateBefore.HasFlag(state) && StateAfter.HasFlag(state);
        }
        public Boolean IsLeaved(JalderiaComputerState state)
        {
            return StateBefore.HasFlag(state) && !StateAfter.HasFlag(state);
        }
    }
}
