using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Jalderia.Common.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    var temp = new ResourceManager("Jalderia.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Agent
        {
            get { return ResourceManager.GetString("Agent", resourceCulture); }
        }

        public static string AgentEmulator
        {
            get { return ResourceManager.GetString("AgentEmulator", resourceCulture); }
        }

        public static string All
        {
            get { return ResourceManager.GetString("All", resourceCulture); }
        }

        public static string BlockMounter
        {
            get { return ResourceManager.GetString("BlockMounter", resourceCulture); }
        }

        public static string CertificationAuthority
        {
            get { return ResourceManager.GetString("CertificationAuthority", resourceCulture); }
        }

        public static string ComponentManager
        {
            get { return ResourceManager.GetString("ComponentManager", resourceCulture); }
        }

        public static string ComputerEnvironment
        {
            get { return ResourceManager.GetString("ComputerEnvironment", resourceCulture); }
        }

        public static string CredentialsManager
        {
            get { return ResourceManager.GetString("CredentialsManager", resourceCulture); }
        }

        public static string CredentialsProvider
        {
            get { return ResourceManager.GetString("CredentialsProvider", resourceCulture); }
        }

        public static string Directory
        {
            get { return ResourceManager.GetString("Directory", resourceCulture); }
        }

        public static string EsxAgent
        {
            get { return ResourceManager.GetString("EsxAgent", resourceCulture); }
        }

        public static string EsxAutotest
        {
            get { return ResourceManager.GetString("EsxAutotest", resourceCulture); }
        }

        public static string EsxVirtualFramework
        {
            get { return ResourceManager.GetString("EsxVirtualFramework", resourceCulture); }
        }

        public static string EsxVirtualizer
        {
            get { return ResourceManager.GetString("EsxVirtualizer", resourceCulture); }
        }

        public static string EventManager
        {
            get { return ResourceManager.GetString("EventManager", resourceCulture); }
        }

        public static string External
        {
            get { return ResourceManager.GetString("External", resourceCulture); }
        }

        public static string GranularRecovery
        {
            get { return ResourceManager.GetString("GranularRecovery", resourceCulture); }
        }

        public static string InstallationServer
        {
            get { return ResourceManager.GetString("InstallationServer", resourceCulture); }
        }

        public static string LicenseManager
        {
            get { return ResourceManager.GetString("LicenseManager", resourceCulture); }
        }

        public static string LinuxAgent
        {
            get { return ResourceManager.GetString("LinuxAgent", resourceCulture); }
        }

        public static string MailClient
        {
            get { return ResourceManager.GetString("MailClient", resourceCulture); }
        }

        public static string MbrBackupAgent
        {
            get { return ResourceManager.GetString("MbrBackupAgent", resourceCulture); }
        }

        public static string MessageBus
        {
            get { return ResourceManager.GetString("MessageBus", resourceCulture); }
        }

        public static string NfsServer
        {
            get { return ResourceManager.GetString("NfsServer", resourceCulture); }
        }

        public static string NfsVirtualizer
        {
            get { return ResourceManager.GetString("NfsVirtualizer", resourceCulture); }
        }

        public static string NotificationManager
        {
            get { return ResourceManager.GetString("NotificationManager", resourceCulture); }
        }

        public static string PhysicalAgentCoordinator
        {
            get { return ResourceManager.GetString("PhysicalAgentCoordinator", resourceCulture); }
        }

        public static string Principal
        {
            get { return ResourceManager.GetString("Principal", resourceCulture); }
        }

        public static string QTWizard
        {
            get { return ResourceManager.GetString("QTWizard", resourceCulture); }
        }

        public static string RecoveryAssistant
        {
            get { return ResourceManager.GetString("RecoveryAssistant", resourceCulture); }
        }

        public static string ReportManager
        {
            get { return ResourceManager.GetString("ReportManager", resourceCulture); }
        }

        public static string ScriptAgent
        {
            get { return ResourceManager.GetString("ScriptAgent", resourceCulture); }
        }

        public static string Settings
        {
            get { return ResourceManager.GetString("Settings", resourceCulture); }
        }

        public static string SibStorage
        {
            get { return ResourceManager.GetString("SibStorage", resourceCulture); }
        }

        public static string StandaloneAdapter
        {
            get { return ResourceManager.GetString("StandaloneAdapter", resourceCulture); }
        }

        public static string StorageArchiver
        {
            get { return ResourceManager.GetString("StorageArchiver", resourceCulture); }
        }

        public static string StorageAttendant
        {
            get { return ResourceManager.GetString("StorageAttendant", resourceCulture); }
        }

        public static string StorageExport
        {
            get { return ResourceManager.GetString("StorageExport", resourceCulture); }
        }

        public static string StorageManager
        {
            get { return ResourceManager.GetString("StorageManager", resourceCulture); }
        }

        public static string StorageServices
        {
            get { return ResourceManager.GetString("StorageServices", resourceCulture); }
        }

        public static string TaskManager
        {
            get { return ResourceManager.GetString("TaskManager", resourceCulture); }
        }

        public static string TestComponent
        {
            get { return ResourceManager.GetString("TestComponent", resourceCulture); }
        }

        public static string TokenServices
        {
            get { return ResourceManager.GetString("TokenServices", resourceCulture); }
        }

        public static string TransportClient
        {
            get { return ResourceManager.GetString("TransportClient", resourceCulture); }
        }

        public static string TransportEchoIO
        {
            get { return ResourceManager.GetString("TransportEchoIO", resourceCulture); }
        }

        public static string TransportServer
        {
            get { return ResourceManager.GetString("TransportServer", resourceCulture); }
        }

        public static string TransportTestAgent
        {
            get { return ResourceManager.GetString("TransportTestAgent", resourceCulture); }
        }

        public static string TrustedClients
        {
            get { return ResourceManager.GetString("TrustedClients", resourceCulture); }
        }

        public static string Unknown
        {
            get { return ResourceManager.GetString("Unknown", resourceCulture); }
        }

        public static string VimSdk
        {
            get { return ResourceManager.GetString("VimSdk", resourceCulture); }
        }

        public static string VMwareConnectionManager
        {
            get { return ResourceManager.GetString("VMwareConnectionManager", resourceCulture); }
        }

        public static string VolumeRecoveryPlanner
        {
            get { return ResourceManager.GetString("VolumeRecoveryPlanner", resourceCulture); }
        }

        public static string WakeOnLanAssistant
        {
            get { return ResourceManager.GetString("WakeOnLanAssistant", resourceCulture); }
        }

        public static string WipeManager
        {
            get { return ResourceManager.GetString("WipeManager", resourceCulture); }
        }
    }
}
