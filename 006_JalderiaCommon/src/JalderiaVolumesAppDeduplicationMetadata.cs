/*
 * Holds block counts and sizes for deduplicated data. The totals of several parts can be combined
 * with + and compared by value.
 */
namespace Jalderia.Common
{
    using System;

    /// <summary>
    /// Прозрачный класс для хранения статистики по дедуплицированным данным.
    /// </summary>
    [Serializable]
    public class JalderiaVolumesAppDeduplicationMetadata
    {
        /// <summary>
        /// Общее количество дедуплицированных блоков.
        /// </summary>
        public long TotalBlocksCount;

        /// <summary>
        /// Количество передаваемых блоков.
        /// </summary>
        public long SendBlocksCount;

        /// <summary>
        /// Общий размер дедуплицированных блоков.
        /// </summary>
        public ulong TotalBlocksSize;

        /// <summary>
        /// Размер передаваемых блоков.
        /// </summary>
        public ulong SendBlocksSize;

        /// <summary>
        /// Размер метаданных.
        /// </summary>
        public ulong VolumeMetadataSize;

        /// <summary>
        /// Returns a new object and leaves both operands unchanged. A null operand throws
        /// NullReferenceException. In the default unchecked context, the long and ulong sums wrap
        /// on overflow instead of throwing.
        /// </summary>
        public static JalderiaVolumesAppDeduplicationMetadata operator+(JalderiaVolumesAppDeduplicationMetadata m1, JalderiaVolumesAppDeduplicationMetadata m2)
        {
            return new JalderiaVolumesAppDeduplicationMetadata
                       {
                           TotalBlocksCount = m1.TotalBlocksCount + m2.TotalBlocksCount,
                           SendBlocksCount = m1.SendBlocksCount + m2.SendBlocksCount,
                           TotalBlocksSize = m1.TotalBlocksSize + m2.TotalBlocksSize,
                           SendBlocksSize = m1.SendBlocksSize + m2.SendBlocksSize,
                           VolumeMetadataSize = m1.VolumeMetadataSize + m2.VolumeMetadataSize
                       };
        }

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived class never equals a
        /// base instance, even with equal fields. Equality covers all five fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            JalderiaVolumesAppDeduplicationMetadata other = (JalderiaVolumesAppDeduplicationMetadata)obj;

            return this.TotalBlocksCount == other.TotalBlocksCount &&
                   this.SendBlocksCount == other.SendBlocksCount &&
                   this.TotalBlocksSize == other.TotalBlocksSize &&
                   this.SendBlocksSize == other.SendBlocksSize &&
                   this.VolumeMetadataSize == other.VolumeMetadataSize;
        }

        /// <summary>
        /// Mixes the same five fields that Equals compares, starting at 17 and multiplying by 23 at
        /// each step, so equal objects give equal hashes. int overflow wraps in the default
        /// unchecked context. The public fields are mutable, so the hash follows any later change
        /// to them.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.SendBlocksCount.GetHashCode();
            hash = hash * 23 + this.SendBlocksSize.GetHashCode();
            hash = hash * 23 + this.TotalBlocksCount.GetHashCode();
            hash = hash * 23 + this.TotalBlocksSize.GetHashCode();
            hash = hash * 23 + this.VolumeMetadataSize.GetHashCode();
            return hash;
        }
    }
}
