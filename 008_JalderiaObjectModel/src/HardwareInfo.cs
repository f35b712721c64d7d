using System;
using System.Collections.Generic;

namespace Jalderia.ObjectModel
{
    /// <summary>
    /// Hardware of a computer, converted from JalderiaHardwareInfo.
    /// </summary>
    [Serializable]
    public sealed class HardwareInfo
    {
        public String AllIP { get; internal set; }
        public int CpuCount { get; internal set; }
        public int CpuSpeed { get; internal set; }
        public String CpuType { get; internal set; }
        public String Mbsn { get; internal set; }
        public IEnumerable<NetworkInfo> Networks { get; internal set; }
        public UInt64 RamSize { get; internal set; }
        public IEnumerable<VolumeInfo> Volumes { get; internal set; }
    }
}
