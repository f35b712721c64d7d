using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.Physical
{
    /// <summary>
    /// Contains information about volume limits.
    /// </summary>
    [Serializable]
    public sealed class VolumeLimits : ICloneable
    {
        /// <summary>
        /// Gets or sets the volume limits flags.
        /// </summary>
        /// <value>The volume limits flags.</value>
        public VolumeLimitsFlags Flags { get; set; }

        /// <summary>
        /// Gets or sets the maximum volume size.
        /// </summary>
        /// <value>The maximum volume size.</value>
        public UInt64 MaxFsSize { get; set; }

        /// <summary>
        /// Gets or sets the minimum volume size.
        /// </summary>
        /// <value>The minimum volume size.</value>
        public UInt64 MinFsSize { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns> A new object that is a copy of this instance. </returns>
        public object Clone()
        {
            // All members are value types, so a memberwise copy is fully independent.
            var copy = new VolumeLimits()
            {
                Flags = this.Flags,
                MaxFsSize = this.MaxFsSize,
                MinFsSize = this.MinFsSize,
            };

            return copy;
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
            var other = obj as VolumeLimits;

            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Flags and both size bounds must all match for two limits to be equal.
            return
                this.Flags == other.Flags &&
                this.MaxFsSize == other.MaxFsSize &&
                this.MinFsSize == other.MinFsSize;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Reference hash, independent of the fields compared above.
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // MinSize is printed before MaxSize, the reverse of the declaration order.
            return String.Format("{{\"Flags\":\"{0}\", \"MinSize\":{1}, \"MaxSize\":{2}}}", this.Flags, this.MinFsSize, this.MaxFsSize);
        }
    }
}
