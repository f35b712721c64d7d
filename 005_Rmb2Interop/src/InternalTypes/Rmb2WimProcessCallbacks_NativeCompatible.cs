/*
 * Defines three Cdecl callback signatures and groups them in the struct handed to RMBExecute,
 * through which native code reports a progress value, a file count and UTF-16 messages. Each
 * delegate must stay referenced while native code can still call it.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System.Runtime.InteropServices;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WimProcessCallbackProgress(uint currentProgressValue);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WimProcessCallbackBeginOperation(uint fileCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void WimProcessCallbackMessage([MarshalAs(UnmanagedType.LPWStr), In] string message);

    internal struct Rmb2WimProcessCallbacks_NativeCompatible
    {
        public WimProcessCallbackProgress Progress;
        public WimProcessCallbackBeginOperation BeginOperation;
        public WimProcessCallbackMessage Message;
    }
}
