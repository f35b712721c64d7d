/*
 * Crash report from a client application: the user name, platform and version, the crash message
 * and log, and free-text application and machine info, all as plain strings.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class ApplicationError
    {
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string AppPlatform { get; set; }
        [DataMember]
        public string AppVersion { get; set; }
        [DataMember]
        public string CrashMessage { get; set; }
        [DataMember]
        public string CrashLog { get; set; }
        [DataMember]
        public string AppInfo { get; set; }
        [DataMember]
        public string MachineInfo { get; set; }
    }
}
