using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.Physical
{
    /// <summary>
    /// Contains volume extent information.
    /// </summary>
    [Serializable]
    public sealed class VolumeExtent : ICloneable
    {
        /// <summary>
        /// Gets or sets the disk number on which the volume extent is located.
        /// </summary>
        /// <value>The disk number.</value>
        public UInt32 DiskNumber { get; set; }

        /// <summary>
        /// Gets or sets the volume extent offset.
        /// </summary>
        /// <value>The offset.</value>
        public UInt64 Offset { get; set; }

        /// <summary>
        /// Gets or sets the volume extent size.
        /// </summary>
        /// <value>The size.</value>
        public UInt64 Size { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns> A new object that is a copy of this instance. </returns>
        public object Clone()
        {
            // All members are value types, so a memberwise copy is fully independent.
            var copy = new VolumeExtent()
            {
                DiskNumber = this.DiskNumber,
                Offset = this.Offset,
                Size = this.Size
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
            // Null and other types compare unequal.
            var other = obj as VolumeExtent;

            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Two extents are equal only when disk, offset and size all match.
            return
                this.DiskNumber == other.DiskNumber &&
                this.Offset == other.Offset &&
                this.Size == other.Size;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hash combines the same fields that Equals compares, so equal extents hash alike.
            return unchecked(((17 * 31 + this.DiskNumber.GetHashCode()) * 31 + this.Offset.GetHashCode()) * 31 + this.Size.GetHashCode());
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // All values are printed as plain numbers, with no quotes.
            return String.Format("{{\"Disk\":{0}, \"Offset\":{1}, \"Size\":{2}}}", this.DiskNumber, this.Offset, this.Size);
        }
    }
}
