using System.IO;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// Reads the session's files; a file on a network share is read after the share's connection,
    /// known to the network manager, is opened.
    /// </summary>
    public class NetworkFileReader : IFileReader
    {
        private readonly INetworkManager _networkManager;

        public NetworkFileReader(INetworkManager networkManager)
        {
            _networkManager = networkManager;
        }

        public Stream Open(DataUnit file)
        {
            var path = file.Path();
            OpenConnection(path);
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        public bool Exists(string path)
        {
            OpenConnection(path);
            return File.Exists(path);
        }

        private void OpenConnection(string path)
        {
            if (_networkManager == null || !path.StartsWith(@"\\"))
                return;
            var connection = _networkManager.GetNetConnection(path);
            if (connection != null && !connection.IsOpened)
                _networkManager.OpenNetConnection(connection);
        }
    }
}
