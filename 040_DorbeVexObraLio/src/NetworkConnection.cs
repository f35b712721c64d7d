using System;
using System.Net;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// One network share (RemoteName, "\\server\share") used by a backup, with the credentials to
    /// reach it and, when the share is mapped to a drive, its local name ("Z:"). NetworkManager and
    /// NetworkConnectionSet keep these per share; the repository and the SDK server build them from
    /// stored or received shares.
    /// Opening a share on Windows is a WNet logon; here a share is reached through the file system
    /// as it is, so Open only marks the connection open.
    /// </summary>
    public class NetworkConnection : INetworkConnection
    {
        private static readonly char[] Separators = { '\\', '/' };

        public NetworkConnection(string remoteName, NetworkCredential credentials, string localName = null)
        {
            RemoteName = Guard.AgainstNullOrEmpty(remoteName, nameof(remoteName));
            Credentials = credentials ?? Guest();
            LocalName = string.IsNullOrEmpty(localName) ? null : localName;
        }

        public static NetworkCredential Guest()
        {
            return new NetworkCredential(string.Empty, string.Empty);
        }

        public static NetworkConnection NewGuest(string remoteName, string localName)
        {
            return new NetworkConnection(remoteName, Guest(), localName);
        }

        public static NetworkConnection New(string remoteName, NetworkCredential credentials, string localName)
        {
            return new NetworkConnection(remoteName, credentials, localName);
        }

        public string RemoteName { get; }

        public string LocalName { get; }

        /// <summary>
        /// "\\server\share" of RemoteName, which may name a folder below the share.
        /// </summary>
        public string RemoteRoot
        {
            get
            {
                var parts = RemoteName.TrimStart(Separators).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                return parts.Length < 2 ? RemoteName : @"\\" + parts[0] + @"\" + parts[1];
            }
        }

        public bool IsMapped => !string.IsNullOrEmpty(LocalName);

        public bool IsOpened { get; private set; }

        public NetworkCredential Credentials { get; }

        public string Login => Credentials.UserName;

        public string Password => Credentials.Password;

        public string PasswordEncrypted => ProtectString.Protect(Password);

        public bool IsGuest => string.IsNullOrEmpty(Login);

        public void Open()
        {
            IsOpened = true;
        }

        public void Close()
        {
            IsOpened = false;
        }

        public string GetRemotePathFrom(string localPath)
        {
            if (!IsMapped || localPath == null || !localPath.StartsWith(LocalName, StringComparison.OrdinalIgnoreCase))
                return localPath;
            return RemoteName.TrimEnd(Separators) + @"\" + localPath.Substring(LocalName.Length).TrimStart(Separators);
        }

        public string GetLocalPathFrom(string path)
        {
            if (!IsMapped || path == null || !path.StartsWith(RemoteName, StringComparison.OrdinalIgnoreCase))
                return path;
            return LocalName.TrimEnd(Separators) + @"\" + path.Substring(RemoteName.Length).TrimStart(Separators);
        }

        public void Dispose()
        {
            Close();
        }
    }
}
