/*
 * Serializable wrapper around the block allocation policy for creating a virtual disk, set only
 * through the constructor.
 */
using System;

namespace Jalderia.Base.VirtualDisk
{
    [Serializable]
    public class VirtualDiskCreationParams
    {
        public VirtualDiskCreationParams(BlockAllocationPolicy blockAllocationPolicy)
        {
            this.BlockAllocationPolicy = blockAllocationPolicy;
        }

        public BlockAllocationPolicy BlockAllocationPolicy { get; private set; }
    }
}
