using System;
using System.ServiceModel;
using System.Threading;
using Ixvetor.SlimPlatform.Wrapper.Shared;
using Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface;

namespace Ixvetor.SlimPlatform.Wrapper
{
    /// <summary>
    /// Serves the backup and restore contracts at <see cref="URLs"/> until closed.
    /// </summary>
    public class BaremetalBackupHost : IServiceHost
    {
        private readonly ManualResetEvent _closed = new ManualResetEvent(false);
        private ServiceHost _backupHost;
        private ServiceHost _restoreHost;

        public void OpenHost()
        {
            _closed.Reset();
            _backupHost = new ServiceHost(typeof(BaremetalServiceBackup));
            _backupHost.AddServiceEndpoint(typeof(IBaremetalServiceBackup), BaremetalBackupBinding.CreateBinding(), URLs.BaremetalBackupUrl);
            _backupHost.Open();

            _restoreHost = new ServiceHost(typeof(BaremetalServiceRestore));
            _restoreHost.AddServiceEndpoint(typeof(IBaremetalServiceRestore), BaremetalBackupBinding.CreateBinding(), URLs.BaremetalRestoreUrl);
            _restoreHost.Open();

            Console.WriteLine("Listening: {0}, {1}", URLs.BaremetalBackupUrl, URLs.BaremetalRestoreUrl);
        }

        public void CloseHost()
        {
            _backupHost?.Close();
            _restoreHost?.Close();
            _closed.Set();
        }

        public void Wait()
        {
            _closed.WaitOne();
        }
    }
}
