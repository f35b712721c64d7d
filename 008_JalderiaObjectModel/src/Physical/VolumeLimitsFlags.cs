/*
 * Resize limit flags: Resizable is 1, ResizeUp 2 and ResizeDown 4, and they can be combined.
 */
using System;

namespace Jalderia.ObjectModel.Physical
{
    [Flags]
    public enum VolumeLimitsFlags
    {
        Default = 0,
        Resizable = 1,
        ResizeUp = 2,
        ResizeDown = 4
    }
}
