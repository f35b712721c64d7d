using System;

using VSBackup;

namespace VSBackup
{
    /// <summary>
    /// Return codes for a copy progress callback; the numbers are passed through as they are, so
    /// they must not be renumbered.
    /// </summary>
    internal enum CopyFileCallbackAction
        {
            Continue = 0,
            Cancel = 1,
            Stop = 2,
            Quiet = 3
        }

    ///// <summary>
    ///// CopyFileEx options.
    ///// If no flags set function is identical to CopyFile.
    ///// </summary>
    [Flags]
        internal enum CopyFileOptions : int
        {
            None = 0x00000000,
            FailIfDestinationExists = 0x00000001,
            Restartable = 0x00000002,   //COPY_FILE_RESTARTABLE            
            AllowDecryptedDestination = 0x00000008,
            /// <summary>
            /// Combines all three options, giving 0x0000000B.
            /// </summary>
            All = FailIfDestinationExists | Restartable 
                | AllowDecryptedDestination
        }
}
