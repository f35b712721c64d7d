/*
 * Hands out database connections as the provider-neutral DbConnection base type, along with the
 * connection string and an IJalderiaReaderWriterLock instance, all readable at ReadOnly
 * permission.
 */
using System.Data.Common;

using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaConnectionFactory
    {
        [AllowedRole(Permission.ReadOnly)]
        DbConnection CreateConnection();
        
        string ConnectionString { [AllowedRole(Permission.ReadOnly)] get; }
        
        IJalderiaReaderWriterLock Locker { [AllowedRole(Permission.ReadOnly)] get; }
    }
}   
