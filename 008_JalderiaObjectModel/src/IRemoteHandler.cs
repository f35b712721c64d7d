using Jalderia.Common.Security;


namespace Jalderia.ObjectModel
{
    public interface IRemoteHandler
    {
        /// <summary>
        /// Callback invoked when the remote side drops the connection.
        /// </summary>
        [AllowedRole(Permission.Read)] void OnDisconnected();
    }
}
