/*
 * Mirrors the Win32 NETRESOURCE record, which describes a network resource by its scope, type,
 * display type, usage and names.
 */
using System;
using System.Runtime.InteropServices;

namespace DorbeVex.Client.Library.Pinvoke {
    /// <summary>
    /// With CharSet.Auto and LPTStr, the four strings marshal as native character pointers whose
    /// width matches the platform's default character set.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), Serializable]
    public struct NETRESOURCE {
        public RESOURCE_SCOPE dwScope;
        public RESOURCE_TYPE dwType;
        public RESOURCE_DISPLAYTYPE dwDisplayType;
        public RESOURCE_USAGE dwUsage;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpLocalName;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpRemoteName;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpComment;
        [MarshalAs(UnmanagedType.LPTStr)] public string lpProvider;
    }
}
