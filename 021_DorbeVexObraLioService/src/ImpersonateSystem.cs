using System;

namespace DorbeVex.Client.Library.Core.Impersonation
{
    /// <summary>
    /// Runs the service's console mode (-d) as the local system account, as the installed service
    /// runs. Taking the system token is a Windows logon; here the process keeps its own account,
    /// so Impersonate and Dispose change nothing.
    /// </summary>
    public sealed class ImpersonateSystem : IDisposable
    {
        public void Impersonate()
        {
        }

        public void Dispose()
        {
        }
    }
}
