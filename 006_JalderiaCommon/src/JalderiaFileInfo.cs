/*
 * Describes one file by id, size, three times, attribute flags and name.
 */
using System;

namespace Jalderia.Common {
    [Serializable]
    public struct JalderiaFileInfo {
        public ulong id;
        public ulong size;
        public JalderiaFileTimes time;
        public JalderiaFileAttributes attrib;
        public string name;
    }
}
