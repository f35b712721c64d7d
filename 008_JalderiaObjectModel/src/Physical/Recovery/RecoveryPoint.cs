using System;

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Contains information about recovery point.
    /// Recovery point is a group of data used to perfrom 
    /// recovery from one backup.
    /// </summary>
    [Serializable]
    public sealed class RecoveryPoint : ICloneable
    {
        /// <summary>
        /// Gets or sets the path to the bundle
        /// </summary>
        /// <value>Path to the bundle</value>
        public string StoragePath { get; set; }

        /// <summary>
        /// Gets or sets recovery point catalog.
        /// </summary>
        /// <value>The catalog id.</value>
        public Guid CatalogId { get; set; }

        /// <summary>
        /// Gets or sets the session id.
        /// </summary>
        /// <value>The session id.</value>
        public Guid SessionId { get; set; }
        
        /// <summary>
        /// Gets or sets the storage id.
        /// </summary>
        /// <value>The storage id.</value>
        public Guid StorageId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether backup is temporary.
        /// </summary>
        /// <value><c>true</c> if temporary; otherwise, <c>false</c>.</value>
        public bool TemporaryStorage { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns> A new object that is a copy of this instance. </returns>
        public object Clone()
        {
            // All members are Guids, a bool and a string, so copying them field by field yields a
            // fully independent copy.
            var copy = new RecoveryPoint
            {
                StoragePath = this.StoragePath,
                CatalogId = this.CatalogId,
                SessionId = this.SessionId,
                StorageId = this.StorageId,
                TemporaryStorage = this.TemporaryStorage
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
            // Any non-RecoveryPoint argument, including null, becomes null here and compares
            // unequal.
            var other = obj as RecoveryPoint;

            if (object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (object.ReferenceEquals(other, this))
            {
                return true;
            }

            // StoragePath is compared ignoring case, so paths differing only in letter case are
            // equal. Two null paths are also equal.
            return
                this.CatalogId == other.CatalogId &&
                this.SessionId == other.SessionId &&
                this.StorageId == other.StorageId &&
                this.TemporaryStorage == other.TemporaryStorage &&
                String.Equals(this.StoragePath, other.StoragePath, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is seeded with 17 and each field is folded in with a multiplier of 31, in a
            // fixed order. Changing the order changes every stored hash.
            int hash = 17;
            hash = (hash * 31) + this.CatalogId.GetHashCode();
            hash = (hash * 31) + this.SessionId.GetHashCode();
            hash = (hash * 31) + this.StorageId.GetHashCode();
            hash = (hash * 31) + this.TemporaryStorage.GetHashCode();

            // A null path adds nothing, so an object with a null StoragePath hashes the same as
            // its Guid and bool fields alone.
            if (this.StoragePath != null)
            {
                // This uses the same case-insensitive comparison as Equals, so paths that Equals
                // treats as the same hash the same.
                hash = (hash * 31) + StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.StoragePath);
            }

            return hash;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // A null path is printed as the text "Not specified". Values are inserted without
            // escaping, so quotes or backslashes in the path appear as-is in the output.
            return String.Format("{{\"IsTemporary\":\"{0}\", \"Storage path\":\"{1}\", \"StorageId\":\"{2}\", \"CatalogId\":\"{3}\", \"SessionId\":\"{4}\"}}", 
                this.TemporaryStorage, 
                this.StoragePath == null ? "Not specified" : this.StoragePath, 
                this.StorageId, 
                this.CatalogId, 
                this.SessionId);
        }
    }
}
