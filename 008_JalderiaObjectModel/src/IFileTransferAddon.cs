/*
 * Creates an IFileTransfer for one catalog and session; the result is IDisposable, so the caller
 * disposes it.
 */
using System;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.Base;
using Jalderia.ObjectModel.DataStorage;


namespace Jalderia.ObjectModel
{
    public interface IFileTransferAddon : IJalderiaStorageAddon
    {
        [AllowedRole(Permission.Write)]  IFileTransfer CreateFileTransfer(Guid catalogId, Guid sessionId);
    }

}
