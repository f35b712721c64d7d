using System;
using System.Net;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// A network share with the login it is reached with. The share logon itself is a Windows
    /// call (WNetAddConnection); here Open and Close only mark the state, and the share path is
    /// used as it is.
    /// </summary>
    public class NetworkConnection : INetworkConnection
    {
        private readonly NetworkCredential credentials;

        public NetworkConnection(string remoteName, NetworkCredential credentials, string localName = null)
        {
            RemoteName = remoteName;
            this.credentials = credentials ?? Guest();
            LocalName = string.IsNullOrEmpty(localName) ? null : localName;
        }

        public static NetworkCredential Guest()
        {
            return new NetworkCredential("guest", string.Empty);
        }

        public static NetworkConnection New(string remoteName, NetworkCredential credentials, string localName = null)
        {
            return new NetworkConnection(remoteName, credentials, localName);
        }

        public static NetworkConnection NewGuest(string remoteName, string localName = null)
        {
            return new NetworkConnection(remoteName, Guest(), localName);
        }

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
            return RemoteRoot.TrimEnd('\\') + "\\" + localPath.Substring(LocalName.Length).TrimStart('\\');
        }

        public string GetLocalPathFrom(string path)
        {
            if (!IsMapped || path == null || !path.StartsWith(RemoteRoot, StringComparison.OrdinalIgnoreCase))
                return path;
            return LocalName.TrimEnd('\\') + "\\" + path.Substring(RemoteRoot.Length).TrimStart('\\');
        }

        public bool IsMapped => LocalName != null;
        public string LocalName { get; }
        public string RemoteName { get; }
        public string RemoteRoot => RemoteName;
        public string Root => System.IO.Path.GetPathRoot(RemoteName);
        public bool CanAccess() => System.IO.Directory.Exists(Root);
        public bool IsOpened { get; private set; }
        public string Login => credentials.UserName;
        public string PasswordEncrypted => ProtectString.Protect(credentials.Password);
        public string Password => credentials.Password;
        public bool IsGuest => string.Equals(Login, Guest().UserName, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(Password);
        public NetworkCredential Credentials => credentials;

        public void Dispose()
        {
            Close();
        }
    }
}
