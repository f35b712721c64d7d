using System;
using System.Runtime.InteropServices;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Callbacks
{
    // The engine's observer callbacks; context is the pointer given to Physical_AddObserver.
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void StartCallback(IntPtr context, int id);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ChangedProgressCallback(IntPtr context, int id, long progress, long progressMax);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void MessageCallback(IntPtr context, int id, int code, string message);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void CompleteCallback(IntPtr context, int id, ResultStatus status);

    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void ErrorCallback(IntPtr context, int id, string message, int code);

    /// <summary>
    /// Called once per backup set; info points at a <c>BackupSetInfo</c>.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void EnumBackupSetCallback(IntPtr context, IntPtr info);
}

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Exceptions
{
}
