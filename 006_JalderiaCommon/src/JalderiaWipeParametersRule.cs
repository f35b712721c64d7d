/*
 * Serializable wipe settings: target MAC addresses, disk and partition numbers, and one pattern
 * byte.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaWipeParametersRule
    {
        public String[] macAddresses;
        public UInt32 diskNumber;
        public UInt32 partitionNumber;
        public Byte pattern;
    }
}
