/*
 * Equality comparer that defers to RecoveryCommand's own Equals and GetHashCode, so a null first
 * argument throws NullReferenceException.
 */
using System.Collections.Generic;

namespace Jalderia.ObjectModel.Physical.Recovery
{
    internal class RecoveryCommandComparer : IEqualityComparer<RecoveryCommand>
    {
        public bool Equals(RecoveryCommand x, RecoveryCommand y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(RecoveryCommand x)
        {
            return x.GetHashCode();
        }
    }
}
