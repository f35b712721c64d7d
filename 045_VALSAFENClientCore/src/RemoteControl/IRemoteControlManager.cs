/*
 * Opens and closes the connections used for remote control.
 */
namespace VALSAFEN.Client.Core.RemoteControl
{
    public interface IRemoteControlManager
    {
        void OpenConnections();
        void CloseConnections();
    }
}
