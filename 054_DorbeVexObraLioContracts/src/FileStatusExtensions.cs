/*
 * Turns a FileStatus value into a short status label for display. None gives an empty string, and
 * values without a listed label fall back to the enum's own name.
 */
using System;
using System.ServiceModel;

namespace DorbeVex.ObraLio.Contracts
{
    public static class FileStatusExtensions
    {
        public static string Description (this FileStatus status)
        {
            switch (status) {
            case FileStatus.None:
                return String.Empty;
            case FileStatus.Uploading:
                return "Uploading...";
            case FileStatus.Delta:
                return "Delta...";
            case FileStatus.Cache:
                return "Cache...";
            case FileStatus.Fail:
                return "Failed";
            case FileStatus.Success:
                return "Completed";
            case FileStatus.Accessing:
                return "Accessing...";
            case FileStatus.PrepareBackup:
                return "Prepare Backup...";
            case FileStatus.ProcessCompleted:
                return "Process completed";
            default:
                // Values with no case here return their enum name. A cast number that matches no
                // defined member returns its digits, so (FileStatus)99 gives "99".
                return status.ToString ();
            }
        }
    }
}
