using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Jalderia.Base.Storage;

namespace Jalderia.ObjectModel.Physical
{
    /// <summary>
    /// Contains volume information.
    /// </summary>
    [Serializable]
    public sealed class VolumeInfo : ICloneable
    {
        /// <summary>
        /// Gets or sets the value of bytes per cluster.
        /// </summary>
        /// <value>The bytes per cluster.</value>
        public UInt32 BytesPerCluster { get; set; }

        /// <summary>
        /// Gets or sets the type of the file system.
        /// </summary>
        /// <value>The type of the file system.</value>
        public FileSystemType FileSystem { get; set; }

        /// <summary>
        /// Gets or sets the volume flags.
        /// </summary>
        /// <value>The volume flags.</value>
        public VolumeFlags Flags { get; set; }

        /// <summary>
        /// Gets or sets the number of the free clusters.
        /// </summary>
        /// <value>The number of the free clusters.</value>
        public UInt64 FreeClusters { get; set; }

        /// <summary>
        /// Gets or sets the volume extents.
        /// </summary>
        /// <value>The volume extents.</value>
        public VolumeExtent[] Location { get; set; }

        /// <summary>
        /// Gets or sets the volume path. For example: \\?\Volume{ed48657b-43ee-11e4-a52b-806e6f6e6963}\
        /// </summary>
        /// <value>The volume path.</value>
        public String GuidPath { get; set; }

        /// <summary>
        /// Gets or sets the volume mount paths to access volume.
        /// </summary>
        /// <value>The volume mount paths.</value>
        public MountPath[] MountPaths { get; set; }

        /// <summary>
        /// Gets or sets the volume name.
        /// </summary>
        /// <value>The volume name.</value>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the volume serial number.
        /// </summary>
        /// <value>The volume serial number.</value>
        public byte[] Serial { get; set; }

        /// <summary>
        /// Gets or sets the volume size limits.
        /// </summary>
        /// <value>The volume size limits.</value>
        public VolumeLimits SizeLimits { get; set; }

        /// <summary>
        /// Gets or sets the number of clusters occupied by the volume.
        /// </summary>
        /// <value>The total number of clusters.</value>
        public UInt64 TotalClusters { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns> A new object that is a copy of this instance. </returns>
        public object Clone()
        {
            // Serial, SizeLimits, Location and MountPaths must all be non-null, because each one
            // is dereferenced here.
            var copy = new VolumeInfo
            {
                BytesPerCluster = this.BytesPerCluster,
                FileSystem = this.FileSystem,
                Flags = this.Flags,
                FreeClusters = this.FreeClusters,
                Name = this.Name,
                Serial = new Byte[this.Serial.Length],
                SizeLimits = (VolumeLimits)this.SizeLimits.Clone(),

                // Collections
                Location = this.Location.Select(ext => (VolumeExtent)ext.Clone()).ToArray(),
                TotalClusters = this.TotalClusters,
                MountPaths = this.MountPaths.Select(path => (MountPath)path.Clone()).ToArray(),
                GuidPath = this.GuidPath
            };

            // Copies the serial bytes into the new array created above.
            this.Serial.CopyTo(copy.Serial, 0);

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
            var other = obj as VolumeInfo;

            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // MountPaths do not take part in equality. Serial and Location are compared element by
            // element in order, with extents compared through VolumeExtent.Equals. SizeLimits and
            // Serial must be non-null on this side, and Location must be non-null on both sides.
            return
                this.BytesPerCluster == other.BytesPerCluster &&
                this.FileSystem == other.FileSystem &&
                this.Flags == other.Flags &&
                this.FreeClusters == other.FreeClusters &&
                this.TotalClusters == other.TotalClusters &&
                String.Equals(this.Name, other.Name, StringComparison.InvariantCulture) &&
                this.SizeLimits.Equals(other.SizeLimits) &&
                this.Serial.SequenceEqual(other.Serial) &&
                this.Location.SequenceEqual(other.Location) &&
                String.Equals(this.GuidPath, other.GuidPath, StringComparison.InvariantCulture);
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
            // The serial is printed as dash-separated hex, so bytes {0x0A, 0xFF} print as "0A-FF".
            // Backslashes in GuidPath are doubled so the path reads as a JSON string. GuidPath
            // must be non-null.
            return String.Format(
                "{{\"Name\":\"{0}\", \"FileSystem\":\"{1}\", \"FreeClusters\":{2}, \"TotalClusters\":{3}, \"BytesPerCluster\":{4}, \"Flags\":\"{5}\", \"Serial\":\"{6}\", \"Location\":[{7}], \"SizeLimits\":{8}, \"MountPaths\":[{9}], \"GuidPath\":\"{10}\"}}",
                this.Name,
                this.FileSystem,
                this.FreeClusters,
                this.TotalClusters,
                this.BytesPerCluster,
                this.Flags,
                String.Join("-", this.Serial.Select(serialByte => serialByte.ToString("X2"))),
                String.Join(", ", this.Location.Select(loc => loc.ToString())),
                this.SizeLimits,
                String.Join(", ", this.MountPaths.Select(path => path.ToString())),
                this.GuidPath.Replace("\\", "\\\\"));
        }
    }
}
