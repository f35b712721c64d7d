using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Jalderia.ObjectModel.Physical
{
    /// <summary>
    /// Dynamic disk information.
    /// </summary>
    [Serializable]
    public sealed class DynamicDiskInfo : BaseDiskInfo
    {
        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// true if this instance is empty; otherwise, false.
        /// </value>
        public Boolean IsEmpty 
        { 
            get
            {
                // A null array and a zero-length array both count as empty.
                return this.Partitions == null || !this.Partitions.Any();
            }
        }

        /// <summary>
        /// Gets or sets the fault tolerant set name.
        /// </summary>
        /// <value>The fault tolerant set name.</value>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the partitions.
        /// </summary>
        /// <value>The partitions.</value>
        public new DynamicPartitionInfo[] Partitions
        {
            get
            {
                // The base array must actually be a DynamicPartitionInfo[], or this cast throws
                // InvalidCastException. Setting it through this property guarantees that.
                return (DynamicPartitionInfo[])base.Partitions;
            }

            set
            {
                // The array is stored by reference, not copied.
                base.Partitions = value;
            }
        }

        /// <summary>
        /// Gets or sets the numbers of physical used to create a fault tolerant set.
        /// </summary>
        /// <value>The physical disk numbers.</value>
        public UInt32[] PhysicalDiskNumbers { get; set; }

        /// <summary>
        /// Gets or sets the fault tolerant set state.
        /// </summary>
        /// <value>The fault tolerant set state.</value>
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
            // The sealed type means only other DynamicDiskInfo instances get past this cast.
            var other = obj as DynamicDiskInfo;

            if (other == null || !base.Equals(obj))
            {
                return false;
            }

            // IsEmpty is compared here rather than the partitions themselves, so partition
            // contents affect equality only through the base comparison. PhysicalDiskNumbers must
            // be non-null on both sides, because SequenceEqual throws on null. The order of the
            // disk numbers matters.
            return this.IsEmpty == other.IsEmpty &&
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
            // The hash is taken from the base only, so the fields compared above are not part of
            // it.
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
            // PhysicalDiskNumbers and Partitions must be non-null, because Join and Select throw
            // on null. Partitions are printed as nested objects separated by ", ".
            return String.Format(
                "{{\"Number\":{0}, \"Uuid\":\"{1}\", \"Name\":\"{2}\", \"State\":\"{3}\", \"Type\":\"{4}\", \"Empty\":\"{5}\", \"PhysicalDiskNumbers\":[{6}], \"Partitions\":[{7}]}}",
                this.Number,
                this.Uuid,
                this.Name,
                this.State,
                this.Type,
                this.IsEmpty,
                String.Join(", ", this.PhysicalDiskNumbers),
                String.Join(", ", this.Partitions.Select(partition => partition.ToString())));
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns> A new object that is a copy of this instance. </returns>
        public override object Clone()
        {
            // Each partition is cloned so the copy shares no partition objects with the original.
            // A null Partitions array throws here.
            var partitions = this.Partitions.Select(part => (DynamicPartitionInfo)part.Clone()).ToArray();
            // ToArray makes a new array, so changing one object's disk numbers does not affect the
            // other.
            var physicalDiskNumbers = this.PhysicalDiskNumbers.ToArray();

            // Only the members listed here are copied. Any other state in the base class keeps its
            // default value in the copy.
            var copy = new DynamicDiskInfo
            {
                Name = this.Name,
                Number = this.Number,
                Partitions = partitions,            
                PhysicalDiskNumbers = physicalDiskNumbers,
                State = this.State,
                Type = this.Type,
                Uuid = this.Uuid
            };

            return copy;
        }
    }
}
