using System.Collections.Generic;
using Newtonsoft.Json;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Threading;

namespace VALSAFEN.Client.Core.Web
{
    /// <summary>
    /// Protects files on the server, either by hash or by sending entries for a directory.
    /// </summary>
    public interface IFileProtector
    {
        FileProtector.ProtectByHashResponse ProtectByHash(IEnumerable<FileEntryHash> items);
        FileProtector.ProtectResponse Protect(IEnumerable<ServerFileEntry> items, string serverDirectory);
    }
}
