/*
 * Disposable connection to a network share. Callers open and close it, and convert paths between
 * their local and remote forms. It also reports mapping and open state, its local, remote and root
 * names, and its login details, with the password given both encrypted and plain.
 */
using System;
using System.Net;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface INetworkConnection : IDisposable
    {
        void Open();
        string GetRemotePathFrom(string localPath);
        string GetLocalPathFrom(string path);
        void Close();
        bool IsMapped { get; }
        string LocalName { get; }
        string RemoteName { get; }
        string RemoteRoot { get; }
        bool IsOpened { get; }

        string Login { get; }
        string PasswordEncrypted { get; }
        string Password { get; }
        bool IsGuest { get; }

        System.Net.NetworkCredential Credentials {get;}
    }
}
