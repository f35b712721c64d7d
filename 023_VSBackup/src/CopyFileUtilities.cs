/*
 * Wraps the Win32 CopyFileEx call, checking the arguments and turning a failed copy into an
 * IOException. CopyFileEx calls the given progress routine during the copy, and the value that
 * routine returns lets the caller continue or cancel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace VSBackup
{
    internal class CopyFileUtilities
    {
        internal delegate CopyFileCallbackAction CopyProgressRoutine(long totalFileSize, long totalBytesTransferred, long streamSize, long streamBytesTransferred, int streamNumber, int callbackReason, IntPtr sourceFile, IntPtr destinationFile, IntPtr data);

        /// <summary>
        /// SetLastError makes the runtime keep the Win32 error code so the parameterless
        /// Win32Exception below can read it.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool CopyFileEx(string lpExistingFileName, string lpNewFileName, CopyProgressRoutine lpProgressRoutine, IntPtr lpData, ref Boolean pbCancel, CopyFileOptions dwCopyFlags);

        internal static void CopyFile(string source, string destination, CopyFileOptions options, CopyProgressRoutine callback)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            // Only the three listed flags are accepted and any other bit throws; e.g.
            // FailIfDestinationExists | Restartable passes.
            if (((options & ~(CopyFileOptions.FailIfDestinationExists | CopyFileOptions.Restartable | CopyFileOptions.AllowDecryptedDestination)) != 0))
            {
                throw new ArgumentOutOfRangeException("options");
            }

            // Never set here; cancelling goes through the callback's return value instead.
            bool cancel = false;

            if (!CopyFileEx(source, destination, callback, IntPtr.Zero, ref cancel, options))
            {
                // Reads the error saved from the failed call, so the message describes why the
                // copy stopped, including a cancel returned by the callback.
                Win32Exception exception = new Win32Exception();
                throw new IOException(exception.Message);
            }
        }
    }
}
