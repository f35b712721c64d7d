/*
 * Obtains an IJalderiaEsxLocationAddressBuilder either for an endpoint id or for an explicit
 * server, port, username and password.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaEsxLocationAddressBuilderFactory
    {
        [AllowedRole(Permission.ReadOnly)]
        IJalderiaEsxLocationAddressBuilder GetAddressBuilder(System.Guid endpointId);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaEsxLocationAddressBuilder GetAddressBuilder(string server, int port, string username, string password);
    }
}
