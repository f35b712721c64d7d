/*
 * Declares the functions of the native rmb2lib library that the managed wrapper types call. Most
 * return Rmb2ResultCode and exchange one *_NativeCompatible struct: getters take it by out or ref
 * and the runtime copies fields back after the call, setters pass it by ref, so those structs must
 * match the native layouts field for field. The customization load, save and close calls take no
 * arguments, so they act on state the library keeps between calls. RMBExecute runs with a set of
 * callbacks. Every import uses Cdecl, so the caller pops the arguments.
 */
namespace Rmb2.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using Rmb2.Interop.InternalTypes;
    using Rmb2.Interop.InternalTypes.NativeEnums;
    using Rmb2.Interop.PublicTypes.NativeEnums;

    /*
     * P/Invoke declarations see http://msdn.microsoft.com/en-us/library/ms879467
     * Guidelines for Friendly Managed APIs see http://msdn.microsoft.com/en-us/library/ms182161
     */
    internal class NativeMethods
    {
        /// <summary>
        /// Given without an extension; on Windows the runtime appends .dll and loads the library on
        /// the first call to any of these functions, throwing DllNotFoundException there if it
        /// cannot be found.
        /// </summary>
        internal const string DllPath = "rmb2lib";

        /// <summary>
        /// CharSet.Auto marshals the path as a NUL-terminated UTF-16 string on Windows NT-based
        /// systems.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "LoadXMLInitSettings", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode LoadXMLInitSettings(String fullPathToRmbInitXml);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SaveXMLInitSettings", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SaveXMLInitSettings(String fullPathToRmbInitXml);

        /// <summary>
        /// With out, nothing is sent in; the runtime builds the struct from native memory after the
        /// call, reading each fixed-width string up to its first NUL.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetRMBInitParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetRMBInitParameters(out RMB_INIT_PARAMETERS_NativeCompatible parametersNativeCompatible);

        /// <summary>
        /// No CharSet here, but the struct's own CharSet.Unicode governs its string fields, so the
        /// layout matches GetRMBInitParameters; ref copies the struct in and back out.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "SetRMBInitParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetRMBInitParameters(ref RMB_INIT_PARAMETERS_NativeCompatible parametersNativeCompatible);

        /// <summary>
        /// Takes no arguments, so it acts only on settings held inside the library.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "LoadXMLCustomizationSettings", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode LoadXMLCustomizationSettings();

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SaveXMLCustomizationSettings", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SaveXMLCustomizationSettings();

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "CloseXMLCustomizationSettings", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode CloseXMLCustomizationSettings();

        /// <summary>
        /// Unlike the out getters, ref sends the caller's current values in, the Run_custom_script
        /// pointer and size included, and copies the result back, so whatever pointer and size the
        /// caller set reach the native side.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetLauncherMenuParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetLauncherMenuParameters(ref LAUNCHER_MENU_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetLauncherMenuParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetLauncherMenuParameters(ref LAUNCHER_MENU_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetNetworkAdapterParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetNetworkAdapterParameters(out NETWORK_ADAPTER_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetNetworkAdapterParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetNetworkAdapterParameters(ref NETWORK_ADAPTER_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetNetworkShareMountParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetNetworkShareMountParameters(out NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetNetworkShareMountParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetNetworkShareMountParameters(ref NETWORK_SHARE_MOUNT_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetMCServerDrivenModeParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetMCServerDrivenModeParameters(out MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetMCServerDrivenModeParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetMCServerDrivenModeParameters(ref MC_SERVERDRIVEN_MODE_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetMCClientDrivenModeParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetMCClientDrivenModeParameters(out MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetMCClientDrivenModeParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetMCClientDrivenModeParameters(ref MC_CLIENTDRIVEN_MODE_PARAMETERS_NativeCompatible parametersNativeCompatible);

        /// <summary>
        /// Same ref pattern; the WinPeInjectDriverParameters constructor reads the returned
        /// pointers using the returned character counts.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetWinPEinjectDriverParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetWinPEinjectDriverParameters(ref WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetWinPEinjectDriverParameters", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetWinPEinjectDriverParameters(ref WIN_PE_INJECT_DRIVER_PARAMETERS_NativeCompatible parametersNativeCompatible);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetCustomImagePath", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetCustomImagePath(ref CUSTOM_IMAGE_PATH_NativeCompatible parameters);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetCustomImagePath", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetCustomImagePath(out CUSTOM_IMAGE_PATH_NativeCompatible parameters);

        /// <summary>
        /// ADD_FILE_LIST also carries a pointer and size, so it too goes by ref in both directions.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetAddFileList", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetAddFileList(ref ADD_FILE_LIST_NativeCompatible parameters);

        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "SetAddFileList", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetAddFileList(ref ADD_FILE_LIST_NativeCompatible parameters);

        /// <summary>
        /// CharSet.Unicode fixes the name as UTF-16 whatever the platform default.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Unicode, EntryPoint = "SetLogFileName", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode SetLogFileName(String name);

        /// <summary>
        /// ref already copies both ways and [In, Out] states it: the enum's current value goes in
        /// and the native value comes back.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetCurrentPlatform", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetCurrentPlatform([In, Out] ref Rmb2Platform platform);

        /// <summary>
        /// The caller owns the char buffer and passes its capacity; ref on the size lets the native
        /// side write a length back for the caller to check.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetConfigurationsNameList", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetConfigurationsNameList(char[] configurationsNameList, ref uint configurationsNameListSize);

        /// <summary>
        /// The nested path struct is copied inline, so its 260-character buffer sits before the
        /// three 32-bit values.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "GetCustomImageInfo", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode GetCustomImageInfo(ref CUSTOM_IMAGE_INFO_NativeCompatible parameters);

        /// <summary>
        /// The bool return has no MarshalAs, so it is read as a four-byte Win32 BOOL where any
        /// nonzero value means true.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Unicode, EntryPoint = "CheckWaikAdk", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bool CheckWaikAdk(string path);

        //RMB ExecutionM
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "RMBExecute", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Rmb2ResultCode RMBExecute(ref Rmb2WimProcessCallbacks_NativeCompatible callbacks);

        /// <summary>
        /// I1 reads the return as one byte, so the native function must return a one-byte boolean,
        /// unlike CheckWaikAdk's four-byte BOOL.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "RMBCanceled", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool RMBCanceled();

        /// <summary>
        /// Takes and returns nothing; RMBCanceled is the call that reports the cancelled state.
        /// </summary>
        [DllImport(DllPath, CharSet = CharSet.Auto, EntryPoint = "RMBCancel", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void RMBCancel();
    }
}
