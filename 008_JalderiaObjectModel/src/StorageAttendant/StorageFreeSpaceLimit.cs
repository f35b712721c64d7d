/*
 * Immutable value that pairs a free-space mode with a number and compares by both. Default is 10
 * in GB mode. Zero is default(StorageFreeSpaceLimit): Value 0 with the mode enum's zero value.
 * Equality is used both through the operators and through IEquatable.
 */
using System;

namespace Jalderia.ObjectModel.StorageAttendant
{
    [Serializable]
    public struct StorageFreeSpaceLimit : IEquatable<StorageFreeSpaceLimit>
    {
        public readonly StorageFreeSpaceLimitMode FreeSpaceMode;
        public readonly long Value;

        public StorageFreeSpaceLimit(StorageFreeSpaceLimitMode freeSpaceMode, long value)
        {
            FreeSpaceMode = freeSpaceMode;
            Value = value;
        }

        public static StorageFreeSpaceLimit Default
        {
            get { return new StorageFreeSpaceLimit(StorageFreeSpaceLimitMode.GB, 10); }
        }

        public static StorageFreeSpaceLimit Zero
        {
            get { return default(StorageFreeSpaceLimit); }
        }

        public bool Equals(StorageFreeSpaceLimit other)
        {
            return FreeSpaceMode == other.FreeSpaceMode && Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            // A boxed null or any other type returns false.
            if (!(obj is StorageFreeSpaceLimit))
            {
                return false;
            }

            var other = (StorageFreeSpaceLimit)obj;

            return Equals(other);
        }

        public override int GetHashCode()
        {
            // XOR of the two hashes. Equal limits always give the same hash.
            return FreeSpaceMode.GetHashCode() ^ Value.GetHashCode();
        }

        public static bool operator ==(StorageFreeSpaceLimit left, StorageFreeSpaceLimit right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(StorageFreeSpaceLimit left, StorageFreeSpaceLimit right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return string.Format("FreeSpaceMode = {0}, Value = {1}", FreeSpaceMode, Value);
        }
    }
}
