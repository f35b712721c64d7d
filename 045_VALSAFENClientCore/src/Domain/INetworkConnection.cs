using System;
using System.Net;

namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// A network share connection. Dispose releases it, so use it in a using block.
    /// </summary>
    public interface INetworkConnection : IDisposable
    {
        void Open();
        /// <summary>
        /// Converts between local paths and remote share paths. Both directions need the
        /// connection.
        /// </summary>
        string GetRemotePathFrom(string localPath);
        string GetLocalPathFrom(string path);
        void Close();
        bool IsMapped { get; }
        string LocalName { get; }
        string RemoteName { get; }
        string RemoteRoot { get; }
        /// <summary>
        /// The other members describe the connection state and sign-in details.
        /// </summary>
        bool IsOpened { get; }
        string Login { get; }
        string PasswordEncrypted { get; }
        string Password { get; }
        bool IsGuest { get; }
        NetworkCredential Credentials { get; }
    }
}
