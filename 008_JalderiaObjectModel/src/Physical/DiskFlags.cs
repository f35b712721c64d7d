/*
 * Disk flags; Removable is 1 and Offline is 2, and together they make 3.
 */
using System;

namespace Jalderia.ObjectModel.Physical
{
    [Flags]
    public enum DiskFlags
    {
        None = 0,
        Removable = 1,
        Offline = 2
    }
}
