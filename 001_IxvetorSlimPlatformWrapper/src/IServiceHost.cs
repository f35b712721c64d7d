/*
 * A contract for something that can be opened and closed as a host.
 */
namespace Ixvetor.SlimPlatform.Wrapper
{
    public interface IServiceHost
    {
        void OpenHost();

        void CloseHost();
    }
}
