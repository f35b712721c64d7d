/*
 * Declares an Exchange export that returns a Task. The export's results, and a file stream chosen
 * by name, are then fetched with the task id. All three members require AgentMain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.IO;

using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Common.GranularRecovery;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.GranularRecovery
{
    [RemotingShareInterface]
    public interface IExchangeExport
    {
        [AllowedRole(Permission.AgentMain)]
        Task Export(MetaItemSelection[] selection, ExchangeExportParams parameters);

        [AllowedRole(Permission.AgentMain)]        
        IEnumerable<DataStreamFile> GetExportResults(Guid taskId);

        [AllowedRole(Permission.AgentMain)]
        Stream GetFileStream(Guid taskId, string name);
    }
}
