/*
 * Flags retry kinds, combined by OR, for example Start | Delay = 0x05.
 */
using System;

namespace Jalderia.ObjectModel
{
    [Flags]
    public enum TaskRetryType : long
    {
        None = 0x00,
        Start = 0x01,
        ComputerOnline = 0x02,
        Delay = 0x04,
        Autonomous = 0x08 //restart just one component
    }
}
