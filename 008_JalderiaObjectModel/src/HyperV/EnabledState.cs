/*
 * States stored as ushort values; a member without a value takes the previous value plus one, so
 * Disabled is 3 and Suspended is 32769.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.HyperV
{
    [Serializable()]
    public enum EnabledState : ushort
    {
        Unknown = 0,
        Enabled = 2,  // Running
        Disabled, // off
        Paused = 32768,
        Suspended, // saved
        Starting,
        Snapshotting,
        Saving = 32773,
        Stopping,

        Pausing = 32776,
        Resuming
        
    }
}
