/*
 * Gathers a machine's CPU, RAM, volume, network and address details in one serializable struct.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Common {
    [Serializable]
    public struct JalderiaHardwareInfo {
        public string mbsn;
        public int CpuCount;
        public string CpuType;
        public int CpuSpeed;
        public ulong RamSize;
        /// <summary>
        /// As struct fields, both lists stay null until they are assigned.
        /// </summary>
        public List<JalderiaVolumeInfo> Volumes;
        public List<JalderiaNetworkInfo> Networks;
        public string AllIP;
    }
}
