using System.Configuration;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// SDKUrl is the service URL with /sdk appended. Both are static readonly rather than const, so
    /// callers read them at run time.
    /// </summary>
    public class Urls
    {        
        /// <summary>
        /// This url is pointing to agent service; the UploadAgentUrl app setting replaces it (a
        /// net.tcp address there makes AgentBinding use TCP)
        /// </summary>
        public static readonly string UploadAgentUrl = ConfigurationManager.AppSettings["UploadAgentUrl"] ?? "net.pipe://localhost/ObraLioOnlineBackupService";

        /// <summary>
        /// This url is pointing to backup agent object itself; the SDKUrl app setting replaces it
        /// (where net.tcp ports cannot be shared, the SDK host needs a port of its own)
        /// </summary>
        public static readonly string SDKUrl = ConfigurationManager.AppSettings["SDKUrl"] ?? Urls.UploadAgentUrl + "/sdk";
    }
}
