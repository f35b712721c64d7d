/*
 * Marks a struct with its storage data version. It passes the current and minimal supported
 * versions to ComponentDataVersionAttribute.
 */
namespace Jalderia.Common
{
    /// <summary>
    ///  Attribute for storage info data version supporting
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Struct, AllowMultiple = false)]
    public class StorageDataVersionAttribute : ComponentDataVersionAttribute
    {
        public StorageDataVersionAttribute(int currentVersion, int minimalSupportedVersion)
            : base(currentVersion, minimalSupportedVersion)
        {
        }

        /// <summary>
        /// The minimal supported version defaults to 0, so [StorageDataVersion(2)] means current
        /// version 2 with minimum 0.
        /// </summary>
        public StorageDataVersionAttribute(int currentVersion)
            : this(currentVersion, 0)
        {
        }
    }
}
