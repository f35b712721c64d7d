/*
 * Mirrors Win32 network-resource constants as typed enums. They fill the NETRESOURCE fields and
 * describe connection options for native networking calls. All of them are based on uint so that
 * their values keep the native 32-bit layout. Only some are marked as flag sets.
 */
using System;

namespace DorbeVex.Client.Library.Pinvoke {
    /// <summary>
    /// These are bit flags that may be OR-ed together. RESOURCEUSAGE_ALL is 0x1 | 0x2 | 0x10 =
    /// 0x13, which leaves out NOLOCALDEVICE and SIBLING.
    /// </summary>
    [Flags]
    public enum RESOURCE_USAGE : uint {
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_SIBLING = 0x00000008,
        RESOURCEUSAGE_ATTACHED = 0x00000010,
        RESOURCEUSAGE_ALL = RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED,
    }

    /// <summary>
    /// The values are sequential codes, not separate bits: REMEMBERED (3) has the same bits as
    /// CONNECTED | GLOBALNET. Compare them with ==, because HasFlag(RESOURCE_CONNECTED) is also
    /// true for REMEMBERED and CONTEXT.
    /// </summary>
    [Flags]
    public enum RESOURCE_SCOPE : uint {
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_REMEMBERED = 0x00000003,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_CONTEXT = 0x00000005
    }

    /// <summary>
    /// These are info-level codes, so use exactly one value at a time.
    /// </summary>
    public enum NAME_INFO : uint {
        REMOTE_NAME_INFO_LEVEL = 0x00000002,
        UNIVERSAL_NAME_INFO_LEVEL = 0x00000001
    }

    public enum RESOURCE_DISPLAYTYPE : uint {
        RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
        RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
        RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
        RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
        RESOURCEDISPLAYTYPE_FILE = 0x00000004,
        RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
        RESOURCEDISPLAYTYPE_NETWORK = 0x00000006,
        RESOURCEDISPLAYTYPE_ROOT = 0x00000007,
        RESOURCEDISPLAYTYPE_SHAREADMIN = 0x00000008,
        RESOURCEDISPLAYTYPE_DIRECTORY = 0x00000009,
        RESOURCEDISPLAYTYPE_TREE = 0x0000000a,
        RESOURCEDISPLAYTYPE_NDSCONTAINER = 0x0000000b
    }

    public enum RESOURCE_TYPE : uint {
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000008,
        /// <summary>
        /// 0xFFFFFFFF sets all 32 bits, and it fits only because the enum's base type is uint.
        /// </summary>
        RESOURCETYPE_UNKNOWN = 0xFFFFFFFF
    }

    /// <summary>
    /// Each value other than CONNECT_RESERVED is a single distinct bit, so the values can be
    /// combined with casts even though there is no [Flags] attribute. CONNECT_RESERVED covers the
    /// whole top byte.
    /// </summary>
    public enum CONNECT : uint
    {
        CONNECT_CURRENT_MEDIA    = 0x00000200,
        CONNECT_DEFERRED         = 0x00000400,
        CONNECT_INTERACTIVE      = 0x00000008,
        CONNECT_LOCALDRIVE       = 0x00000100,
        CONNECT_NEED_DRIVE       = 0x00000020,
        CONNECT_PROMPT           = 0x00000010,
        CONNECT_REDIRECT         = 0x00000080,
        CONNECT_REFCOUNT         = 0x00000040,
        CONNECT_RESERVED         = 0xFF000000,
        CONNECT_TEMPORARY        = 0x00000004,
        CONNECT_UPDATE_PROFILE   = 0x00000001,
        CONNECT_CMD_SAVECRED     = 0x00001000,
        CONNECT_UPDATE_RECENT    =0x00000002
    }
}
