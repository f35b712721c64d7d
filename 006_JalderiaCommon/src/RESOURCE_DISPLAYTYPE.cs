/*
 * Display types of network resources, numbered 0 to 0x0b like the Windows networking
 * RESOURCEDISPLAYTYPE values. Despite [Flags], the values are sequential, not bits: SHARE (3)
 * equals DOMAIN | SERVER numerically, so test them with equality rather than HasFlag.
 */
using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Type of resource to get information about
    /// </summary>
    [Serializable]
    [Flags]
    public enum RESOURCE_DISPLAYTYPE : uint
    {
        RESOURCEDISPLAYTYPE_GENERIC     = 0x00000000,
        RESOURCEDISPLAYTYPE_DOMAIN      = 0x00000001,
        RESOURCEDISPLAYTYPE_SERVER      = 0x00000002,
        RESOURCEDISPLAYTYPE_SHARE       = 0x00000003,
        RESOURCEDISPLAYTYPE_FILE        = 0x00000004,
        RESOURCEDISPLAYTYPE_GROUP       = 0x00000005,
        RESOURCEDISPLAYTYPE_NETWORK     = 0x00000006,
        RESOURCEDISPLAYTYPE_ROOT        = 0x00000007,
        RESOURCEDISPLAYTYPE_SHAREADMIN  = 0x00000008,
        RESOURCEDISPLAYTYPE_DIRECTORY   = 0x00000009,
        RESOURCEDISPLAYTYPE_TREE        = 0x0000000a,
        RESOURCEDISPLAYTYPE_NDSCONTAINER= 0x0000000b,
    }
}
