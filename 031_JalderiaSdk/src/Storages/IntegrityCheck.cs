using System;

using IntegrityCheckMode = Jalderia.Common.CheckIntegrityMode;
using IntegrityCheckState = Jalderia.Common.JalderiaCheckIntegrityState;

namespace Jalderia.Sdk.Storages
{
    /// <summary>
    /// Represents integrity check record
    /// </summary>
    public sealed class IntegrityCheck
    {
        /// <summary>
        /// Only created inside the SDK; all values are fixed after construction.
        /// </summary>
        internal IntegrityCheck(DateTime date, IntegrityCheckMode mode, IntegrityCheckState state)
        {
            Mode = mode;
            Date = date;
            State = state;
        }

        /// <summary>
        /// Integrity check timestamp
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Integrity check mode
        /// </summary>
        public IntegrityCheckMode Mode { get; private set; }

        /// <summary>
        /// Integrity check state
        /// </summary>
        public IntegrityCheckState State { get; private set; }
    }
}
