/*
 * A Batcher that multiplies the packet size by a fixed factor to grow it and divides by that
 * factor to shrink it. With the defaults (4 MB ceiling, 32 KB floor, 128 KB start, factor 2),
 * growth goes 256 KB, 512 KB, 1 MB, 2 MB, 4 MB, and shrinking from 128 KB goes 64 KB, then 32 KB.
 */
using System;
using VALSAFEN.SharedContext;
using DorbeVex.Client.Library;
using IBatcher = VALSAFEN.Client.Core.Engines.Backup.IBatcher;

namespace DorbeVex.ObraLio.Transfer
{
    public class ExponentialGrowthBatcher : Batcher
    {
        private readonly int multiplier;

        public ExponentialGrowthBatcher(long ceiling = 4 * 1024 * 1024, int floor = 32 * 1024, int start = 128 * 1024, int multiplier = 2)
            : base(ceiling, floor, start)
        {
            this.multiplier = Guard.AgainstLess(multiplier, 2, "multiplier");
        }

        public override IBatcher Clone()
        {
            // The copy starts at the current PacketSize, but with fresh success and failure counts
            // and a stopped timer, because a new instance is built.
            var newBatcher = new ExponentialGrowthBatcher(Ceiling, Floor, PacketSize, multiplier);
            return newBatcher;
        }

        protected override int IncreasePacketSize(int oldSize)
        {
            var newSize = oldSize * multiplier;
            return newSize;
        }

        protected override int DecreasePacketSize(int oldSize)
        {
            // Integer division rounds down. For example, 100 KB / 3 gives 34133 bytes, and that
            // value can fall below Floor; Batcher.Failed then raises it to Floor.
            var newSize = oldSize / multiplier;
            return newSize;
        }
    }
}
