/*
 * Collects logs from a computer either into a file or into a returned Stream. Collection can be
 * limited to a time window, to a list of AuthorityContainer roles, or to both.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaLogCollector
    {
        /// <summary>
        /// packageFile is passed by ref, so the implementation can replace the path the caller
        /// supplied, and the caller sees the final value.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void CollectIntoFile(Guid computerId, ref String packageFile);

        [AllowedRole(Permission.BackupRestore)]
        Stream CollectIntoStream(Guid computerId);

        [AllowedRole(Permission.BackupRestore)]
        Stream CollectIntoStream(Guid computerId, DateTime startTime, DateTime endTime);

        [AllowedRole(Permission.BackupRestore)]
        Stream CollectIntoStream(Guid computerId, IEnumerable<AuthorityContainer> roleList);

        [AllowedRole(Permission.BackupRestore)]
        Stream CollectIntoStream(Guid computerId, DateTime startTime, DateTime endTime, IEnumerable<AuthorityContainer> roleList);
    }
}
