/*
 * Declares a manager that opens and closes remote control connections.
 */
namespace DorbeVex.ObraLio.RemoteControl
{
    public interface IRemoteControlManager
    {
        void OpenConnections();
        void CloseConnections();
    }
}
