/*
 * Contract for sending the file at a path using an upload-URL result, honouring a cancellation
 * token.
 */
using VALSAFEN.Contracts.BackupServer.RDSS;
using System.Threading;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    public interface IMigrationArtifactTransport
    {
        void Send(GetMigrationArtifactUploadUrlResult permission, string filePath, CancellationToken cancel);
    }
}
