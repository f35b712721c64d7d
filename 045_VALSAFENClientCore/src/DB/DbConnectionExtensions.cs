using System.Data;
using System.Threading;

namespace VALSAFEN.Client.Core.DB
{
    /// <summary>
    /// Opening a connection as part of a cancellable operation: a cancelled operation opens nothing.
    /// </summary>
    public static class DbConnectionExtensions
    {
        public static void Open(this IDbConnection connection, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            connection.Open();
        }
    }
}
