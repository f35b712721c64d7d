/*
 * Declares the delegates for the four copy notifications (start, progress, complete, error) and an
 * IDispatch COM event interface whose methods have the same signatures. VSBackup exposes events of
 * these delegate types and names IVSBackupEvents as its COM source interface, so COM clients get
 * the same notifications.
 */
using System;
using System.Runtime.InteropServices;

namespace VSBackup
{
    public delegate void CopyStartEventHandler(string sourceName, string destinationName);
    public delegate void CopyProgressEventHandler(string sourceName, string destinationName, int transferredKB, int fileSizeKB);
    public delegate void CopyCompleteEventHandler(string sourceName, string destinationName, CopyResult result);
    public delegate void CopyErrorEventHandler(string sourceName, string destinationeName, CopyError errorCode, string message);

    /// <summary>
    /// The interface is dispatch-only, so COM clients bind to these event methods late, through
    /// IDispatch.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("571705e9-0509-11e0-b88e-001d60af2322")]
    public interface IVSBackupEvents
    {
        void OnCopyStart(string sourceName, string destinationName);
        void OnCopyProgress(string sourceName, string destinationName, int copiedKB, int fileSizeKB);
        void OnCopyComplete(string sourceName, string destinationName, CopyResult result);
        void OnCopyError(string sourceName, string destinationName, CopyError errorCode, string message);
    }
}
