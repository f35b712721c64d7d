/*
 * Holds a file's create, change and reference times as raw 64-bit numbers.
 */
using System;

namespace Jalderia.Common {
    [Serializable]
    public struct JalderiaFileTimes {
        public ulong createTime;
        public ulong changeTime;
        public ulong refTime;
    }
}
