/*
 * Win32 networking constants and structures, declared with fixed-width unsigned values and
 * marshaling attributes so they can be handed to native networking calls. The enums give values
 * for scope, type, display type, usage, connection options and name-info levels. NETRESOURCE and
 * NETINFOSTRUCT rely on their field order matching the native layout.
 */
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.Backup
{
    /// <summary>
    /// Every member except the reserved mask is a single distinct bit, so members can be ORed
    /// together. Without [Flags], ToString on a combination prints the number rather than member
    /// names.
    /// </summary>
    public enum CONNECT : uint
    {
        CONNECT_CURRENT_MEDIA = 0x00000200,
        CONNECT_DEFERRED = 0x00000400,
        CONNECT_INTERACTIVE = 0x00000008,
        CONNECT_LOCALDRIVE = 0x00000100,
        CONNECT_NEED_DRIVE = 0x00000020,
        CONNECT_PROMPT = 0x00000010,
        CONNECT_REDIRECT = 0x00000080,
        CONNECT_REFCOUNT = 0x00000040,
        /// <summary>
        /// Covers the top eight bits.
        /// </summary>
        CONNECT_RESERVED = 0xFF000000,
        CONNECT_TEMPORARY = 0x00000004,
        CONNECT_UPDATE_PROFILE = 0x00000001,
        CONNECT_UPDATE_RECENT = 0x00000002
    }

    [System.Flags]
    public enum RESOURCEUSAGE : uint
    {
        /// <summary>
        /// 0x13 is CONNECTABLE (0x1) | CONTAINER (0x2) | ATTACHED (0x10).
        /// </summary>
        RESOURCEUSAGE_ALL = 0x00000013,
        RESOURCEUSAGE_ATTACHED = 0x00000010,
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_RESERVED = 0x80000000,
        RESOURCEUSAGE_SIBLING = 0x00000008
    }

    public enum RESOURCEDISPLAYTYPE : uint
    {
        RESOURCEDISPLAYTYPE_DIRECTORY = 0x00000009,
        RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
        RESOURCEDISPLAYTYPE_FILE = 0x00000004,
        RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
        RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
        RESOURCEDISPLAYTYPE_NDSCONTAINER = 0x0000000B,
        RESOURCEDISPLAYTYPE_NETWORK = 0x00000006,
        RESOURCEDISPLAYTYPE_ROOT = 0x00000007,
        RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
        RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
        RESOURCEDISPLAYTYPE_SHAREADMIN = 0x00000008,
        RESOURCEDISPLAYTYPE_TREE = 0x0000000A
    }

    /// <summary>
    /// These are sequential scope codes, not bits, so a value should hold exactly one of them.
    /// </summary>
    public enum RESOURCE : uint
    {
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_CONTEXT = 0x00000005,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_REMEMBERED = 0x00000003
    }

    public enum RESOURCETYPE : uint
    {
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000008,
        /// <summary>
        /// All bits set, equal to uint.MaxValue.
        /// </summary>
        RESOURCETYPE_UNKNOWN = 0xFFFFFFFF
    }

    public enum NAME_INFO : uint
    {
        REMOTE_NAME_INFO_LEVEL = 0x00000002,
        UNIVERSAL_NAME_INFO_LEVEL = 0x00000001
    }

    /// <summary>
    /// C# structs default to sequential layout, so this field order is the marshaled order.
    /// dwHandle changes size with process bitness.
    /// </summary>
    public struct NETINFOSTRUCT
    {
        public uint cbStructure;
        public uint dwProviderVersion;
        public uint dwStatus;
        public uint dwCharacteristics;
        public System.IntPtr dwHandle;
        public ushort wNetType;
        public uint dwPrinters;
        public uint dwDrives;
    }

    /// <summary>
    /// With CharSet.Auto, the LPTStr strings marshal as Unicode on Windows NT-based systems. The
    /// four enum fields are each four-byte uints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    [System.Serializable]
    public struct NETRESOURCE
    {
        public RESOURCE dwScope;
        public RESOURCETYPE dwType;
        public RESOURCEDISPLAYTYPE dwDisplayType;
        public RESOURCEUSAGE dwUsage;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpLocalName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpRemoteName;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpComment;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpProvider;
    }
}
