/*
 * Passes files whose Length lies in an inclusive byte range, and always passes folders. The static
 * helpers build open-ended or two-sided ranges.
 */
using System;

namespace VALSAFEN.Client.Core.Engine.Filters
{
    public class FilterBySize : Filter
    {
        private readonly long fromSize;
        private readonly long toSize;

        public FilterBySize(long fromSize, long toSize)
        {
            if (fromSize > toSize)
            {
                throw new ArgumentOutOfRangeException("fromSize cannot be greater then toSize");
            }

            this.fromSize = fromSize;
            this.toSize = toSize;
        }

        public static Filter GreaterThanOrEqual(long size)
        {
            // An upper bound of long.MaxValue leaves the range open above, so any length of at
            // least size passes.
            return new FilterBySize(size, long.MaxValue);
        }

        public static Filter LessThanOrEqual(long size)
        {
            // Because the lower bound is 0, a negative Length never passes.
            return new FilterBySize(0, size);
        }

        public static Filter InRange(long fromSize, long toSize)
        {
            return new FilterBySize(fromSize, toSize);
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            if (entry.IsFolder)
            {
                return true;
            }

            var length = entry.Length;
            return this.fromSize <= length && length <= this.toSize;
        }
    }
}
