/*
 * Contract for getting AWS temporary credentials and the next server file name, plus an Invalidate
 * call.
 */
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface IAwsTemporaryCredentialsProvider
    {
        AwsTemporaryCredentialsInfo GetCredentials();
        string GetNextServerFileName();
        void Invalidate();
    }
}
