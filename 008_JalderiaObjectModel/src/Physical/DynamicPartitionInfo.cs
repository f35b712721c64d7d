using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.Physical
{
    /// <summary>
    /// Dynamic partition information.
    /// </summary>
    [Serializable]
    public sealed class DynamicPartitionInfo : BasePartitionInfo
    {
        /// <summary>
        /// Gets or sets the type of the logical volume.
        /// </summary>
        /// <value>The type of the logical volume.</value>
        public DynamicVolumeType LogicalType { get; set; }

        /// <summary>
        /// Gets or sets the fault tolerant set name.
        /// </summary>
        /// <value>The fault tolerant set name.</value>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the physical disk numbers; used to create this volume.
        /// </summary>
        /// <value>The physical disk numbers.</value>
        public UInt32[] PhysicalDiskNumbers { get; set; }

        /// <summary>
        /// Gets or sets the partition state.
        /// </summary>
        /// <value>The partition state.</value>
        public DynamicState State { get; set; }

        /// <summary>
        /// Gets or sets the dynamic disk type.
        /// </summary>
        /// <value>The dynamic disk type.</value>
        public DynamicType Type { get; set; }

        /// <summary>
        /// Gets or sets the UUID for current fault tolerant set.
        /// </summary>
        /// <value>The UUID.</value>
        public String Uuid { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality requires the same runtime type and base equality before the dynamic fields
            // are compared.
            var other = obj as DynamicPartitionInfo;

            if (other == null || !base.Equals(obj))
            {
                return false;
            }

            // Name and Uuid are compared case-sensitively. PhysicalDiskNumbers must be non-null on
            // both sides, and element order counts.
            return
                this.LogicalType == other.LogicalType &&
                this.State == other.State &&
                this.Type == other.Type &&
                String.Equals(this.Name, other.Name, StringComparison.InvariantCulture) &&
                String.Equals(this.Uuid, other.Uuid, StringComparison.InvariantCulture) &&
                this.PhysicalDiskNumbers.SequenceEqual(other.PhysicalDiskNumbers);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash comes from the base only, so the dynamic fields do not affect it.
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
            // Disk numbers are joined with a comma and no space, for example [0,1,2], unlike the
            // ", " separator used in DynamicDiskInfo.
            return String.Format("{{{0}, \"Uuid\":\"{1}\", \"Name\":\"{2}\", \"LogicalType\":\"{3}\", \"State\":\"{4}\", \"Type\":\"{5}\", \"PhysicalDiskNumbers\":[{6}]}}",
                base.ToString(),
                this.Uuid,
                this.Name,
                this.LogicalType,
                this.State,
                this.Type,
                String.Join(",", this.PhysicalDiskNumbers.Select(num => num.ToString())));
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns> A new object that is a copy of this instance. </returns>
        public override object Clone()
        {
            // PhysicalDiskNumbers must be non-null, because its Length is read here. The array is
            // created empty and filled after construction.
            var copy = new DynamicPartitionInfo
            {
                DiskNumber = this.DiskNumber,
                LogicalType = this.LogicalType,
                Name = this.Name,
                Number = this.Number,
                PhysicalDiskNumbers = new UInt32[this.PhysicalDiskNumbers.Length],
                Size = this.Size,
                State = this.State,
                Type = this.Type,
                Uuid = this.Uuid,
                Volume = this.Volume == null ? null : (VolumeInfo)this.Volume.Clone(),
            };

            // Copies the numbers into the new array so the two objects do not share an array.
            this.PhysicalDiskNumbers.CopyTo(copy.PhysicalDiskNumbers, 0);

            return copy;
        }
    }
}
