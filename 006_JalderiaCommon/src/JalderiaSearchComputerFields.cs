/*
 * Int64-backed ids of the computer attributes a search can sort or enumerate by, sized to fit
 * JalderiaSearchOrder.fieldId. The values run from 0x01 to 0x1C.
 */
using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Algorithm identifier to sort or enumerate computers in computer manager
    /// </summary>
    [Serializable]
    public enum JalderiaSearchComputerFields: Int64
    {
        // native computer fields 
        Id                              = 0x0001,
        Address                         = 0x0002,
        MachineName                     = 0x0003,
        Mbsn                            = 0x0004,
        Biossn                          = 0x0005,
        Port                            = 0x0006,
        PortIc                          = 0x0007,
        Role                            = 0x0008,
        State                           = 0x0009,
        CreationTime                    = 0x000A,
        ModificationTime                = 0x000B,
        /// <summary>
        /// No member uses 0x0C: ModificationTime is 0x0B and ReplicaTime jumps to 0x0D, so a stored
        /// 12 has no name.
        /// </summary>
        ReplicaTime = 0x000D,
        PortTr = 0x000E,
        /// <summary>
        /// 0x00F is fifteen; the shorter spelling does not change the value, which sits between
        /// PortTr (14) and OperatingSystemIsWorkStation (16).
        /// </summary>
        OperatingSystemVersion          = 0x00F,
        OperatingSystemIsWorkStation    = 0x0010,
        OperatingSystem64Bit            = 0x0011,
        TimeZoneInfo                    = 0x0012,
        RequireAlignment                = 0x0013,
        DistinguishedName               = 0x0014,
        Domain                          = 0x0015,
        Workgroup                       = 0x0016,
        ADFolder = 0x0017,
        PortSc                          = 0x0018,
        PortIcSc = 0x0019,
        ClusterName = 0x001A,
        PortAd = 0x001B,
        PortIcAd = 0x001C
    }
}
