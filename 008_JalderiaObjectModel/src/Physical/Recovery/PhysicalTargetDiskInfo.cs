using System;

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Information about target physical disk.
    /// </summary>
    [Serializable]
    public sealed class PhysicalTargetDiskInfo : TargetDiskInfo
    {
        /// <summary>
        /// Gets or sets the size of the disk.
        /// </summary>
        /// <value>The size of the disk.</value>
        public ulong Size { get; set; }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Reuses the base hash, so Size does not take part in it.
            return base.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A subclass of PhysicalTargetDiskInfo cannot appear here because the class is sealed,
            // so the cast only rejects other types and null.
            var other = obj as PhysicalTargetDiskInfo;

            // The base comparison runs only after the type check has passed, so a base-equal
            // object of another target type still returns false.
            if (other == null || !base.Equals(obj))
            {
                return false;
            }

            // Sizes are compared exactly as unsigned byte counts, with no rounding or tolerance.
            return this.Size == other.Size;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The base text is placed inside this object's braces. A base of {"A":1} gives
            // {{"A":1}, "Size":500}, which is JSON-like rather than strict JSON.
            return String.Format("{{{0}, \"Size\":{1}}}", base.ToString(), this.Size);
        }
    }
}
