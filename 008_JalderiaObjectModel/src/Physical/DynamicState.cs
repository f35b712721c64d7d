/*
 * Flags stored as a uint; Default 0 sets no bit and NotConnected is bit 1.
 */
using System;

namespace Jalderia.ObjectModel.Physical
{
    [Flags]
    public enum DynamicState : uint
    {
        Default = 0,
        NotConnected = 1
    }
}
