/*
 * Represents a mapped network drive whose remote share is connected on demand before its folders
 * are probed. HasFolders(string) rejects paths outside the drive and answers true for the drive
 * root itself. For any other path it calls Connect first if the drive is not yet connected, then
 * drills down through a path built by FormatUncPath. Connect records success in isConnected, which
 * later calls check before mapping again.
 */
using System;
using System.ComponentModel;
using System.IO;
using Resources=DorbeVex.Common.Resources;
using DorbeVex.Common;
using CalnoNo.TreeView.FSProviders;
using SysLog = System.SysLog;

namespace DorbeVex.Client.Library.Backup
{
    #region NetworkDriveException

    /// <summary>
    /// Raised for network drives that cannot be backed up; its factory methods throw the exception
    /// they build, so a call to them does not return.
    /// </summary>
    internal class NetworkDriveException : Exception
    {
        public NetworkDriveException(string message) : base(message)
        {
        }

        public static Exception CantAccessNetworkDrive(string driveName)
        {
            throw new NetworkDriveException(string.Format(Resources.Cannot_backup_network_drives_which_require_authentication_format, driveName));
        }

        public static Exception CantBackupFromNonPersistentDrives()
        {
            throw new NetworkDriveException(Resources.Cannot_backup_non_persistent_network_drive);
        }
    }
    #endregion

    public class NetworkDriveInformation : DriveInformation
    {
        public NetworkDriveInformation(string name, string remoteName, DriveType driveType, bool isPersistent)
            : base(name, driveType)
        {
            Guard.AgainstNullOrEmpty(remoteName, "remoteName");
            this.remoteName = remoteName;
            this.isPersistent = isPersistent;
        }

        public override string RemoteName
        {
            get { return remoteName; }
        }

        /// <summary>
        /// The parameterless overload reports folders unconditionally, without touching the
        /// network.
        /// </summary>
        public override bool HasFolders()
        {
            return true;
        }

        /// <summary>
        /// Path checks ignore case, so "z:\data" counts as inside a drive named "Z:\". A failed
        /// Connect makes the answer false instead of raising.
        /// </summary>
        public override bool HasFolders(string dir)
        {
            if (string.IsNullOrEmpty(dir))
                return false;
            // check starting path
            if (!dir.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                return false;
            // if its the same, then it has
            if (dir.Equals(name, StringComparison.OrdinalIgnoreCase))
                return true;
            // check if the drive is connected 
            if (!isConnected)
                if (!Connect(Pinvoke.CONNECT.CONNECT_UPDATE_PROFILE))
                    return false;
            // otherwise drill down
            return HasFoldersImpl(FormatUncPath(dir));
        }

        public override bool Connect(Pinvoke.CONNECT connect)
        {
            if (isConnected)
                return true;
            // Trailing separators are dropped because the local name given to WNetAddConnection2
            // is the bare device; for example "Z:\" becomes "Z:".
            string localName = name.TrimEnd(Path.DirectorySeparatorChar);
            var netRes = new NETRESOURCE {lpLocalName = localName, lpRemoteName = remoteName, dwType = RESOURCETYPE.RESOURCETYPE_DISK, lpProvider = null};
            int errorCode = Winnetwk.WNetAddConnection2(ref netRes, null, null, (CONNECT)connect);
            // WNetAddConnection2 returns zero on success. A positive code is wrapped in a
            // Win32Exception only to log its message, and the method returns false rather than
            // throwing.
            if (errorCode > 0)
            {
                Win32Exception exception;
                exception = new Win32Exception(errorCode);
                SysLog.Log.Info("Adding network drive [{0}] - [{1}]. Error Code = [{2}] [{3}]", localName, remoteName, errorCode, exception.Message);
                // isConnected stays false when the call failed, so the next call tries to map the
                // drive again.
                isConnected = false;
                return false;
            }
            isConnected = true;
            return true;
        }

        public override bool IsPersistent
        {
            get { return isPersistent; }
        }

        public override bool IsConnected
        {
            get { return isConnected; }
        }

        protected override string FormatUncPath(string path)
        {
            // Only the drive root is rewritten here: the empty remainder leaves RemoteName, its
            // trailing separator is trimmed and a wildcard added, so "\\server\share\" becomes
            // "\\server\share\*". Every other path goes to the base class.
            if (path.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                path = Path.Combine(RemoteName, path.Substring(name.Length));
                return string.Format("{0}\\*", path.TrimEnd(Path.DirectorySeparatorChar));
            }
            return base.FormatUncPath(path);
        }

        private bool isConnected;
        private readonly string remoteName;
        private readonly bool isPersistent;
    }
}
