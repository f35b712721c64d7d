using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;

namespace DorbeVex.ObraLio.Service
{
    /// <summary>
    /// Picked up by installutil through RunInstaller(true); the service is registered with
    /// automatic start under LocalSystem.
    /// </summary>
    [RunInstaller(true)]
    public class AgentServiceInstaller : Installer
    {
        public AgentServiceInstaller()
        {
            ServiceProcessInstaller spi = new ServiceProcessInstaller();
            ServiceInstaller si = new ServiceInstaller();

            // Service Account Information
            spi.Account = ServiceAccount.LocalSystem;
            // LocalSystem needs no credentials, so both stay null to avoid an account prompt.
            spi.Username = null;
            spi.Password = null;

            // Service Information
            si.DisplayName = "Backup Agent Service";
            si.StartType = ServiceStartMode.Automatic;

            // ServiceName must equal those on ServiceBase derived classes.
            si.ServiceName = "Backup Agent Service";

            // Add Installers to your Installer Collection.
            Installers.Add(spi);
            // The process installer must be in the collection for the service installer to
            // install.
            Installers.Add(si);
        }
    }
}
