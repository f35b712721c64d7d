using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// Creates web service clients by contract type from the server names it holds (read off
    /// WebBinding).
    /// </summary>
    public interface IWebBinding
    {
        IWebService<T> Init<T>(int? retryAttempts = null);
        string Url<T>();

        string BackupServerName { get; }
        string UploadServerName { get; }
        string InfiniscaleServerName { get; }
        /// <summary>
        /// The older name of the Infiniscale server.
        /// </summary>
        string PelnotiaServerName { get; }
        string CentralManagementServerName { get; }
        string EmailRelayServerName { get; }
        string UploadUrl { get; }

        bool TryUpdateBackupServerName(string oldBackupServerName = null);
        bool TryUpdateUploadServerName();
        void MarkConnectionToBackupServerAsSuccess();
        void MarkConnectionToUploadServerAsSuccess();
    }
}
