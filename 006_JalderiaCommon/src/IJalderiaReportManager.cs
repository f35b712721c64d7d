/*
 * Remotely shared service that lists report types with their parameters and returns the parameters
 * for one type, both under ReadOnly.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaReportManager
    {
        [AllowedRole(Permission.ReadOnly)]
        JalderiaReportTypeParameters[] GetReportTypes();

        [AllowedRole(Permission.ReadOnly)]
        JalderiaReportTypeParameters GetReportTypeParameters(JalderiaReportType reportType);

    }
}
