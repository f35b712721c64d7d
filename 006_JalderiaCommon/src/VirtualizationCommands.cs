/*
 * Command codes 1 to 7 for virtualization actions, with Unknown 0 as the default of an unset
 * value.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum VirtualizationCommands: uint
    {
        Unknown = 0,
        Virtualize = 1,
        StopVirtualize = 2,
        Detach = 3,
        StopTestFailover = 4,
        TestFailover = 5,
        LaunchBackup = 6,
        StopLaunchBackup = 7,
    };
}
