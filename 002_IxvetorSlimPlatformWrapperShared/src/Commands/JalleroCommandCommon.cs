using System.Runtime.Serialization;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Commands
{
    /// <summary>
    /// What every engine command carries: the data catalog, its credentials and the log file.
    /// Read from an XML commands file (XmlSerializer) or sent over WCF (DataContract).
    /// </summary>
    [DataContract]
    [KnownType(typeof(JalleroCommandBackup))]
    [KnownType(typeof(JalleroCommandRestore))]
    [KnownType(typeof(JalleroCommandRetention))]
    [KnownType(typeof(JalleroDataCatalogEnumeratorCommand))]
    public abstract class JalleroCommandCommon
    {
        [DataMember] public string DataCatalogPath { get; set; }
        [DataMember] public JalleroCredentials Credentials { get; set; }
        [DataMember] public string LogFileName { get; set; }
    }

    [DataContract]
    public class JalleroCredentials
    {
        [DataMember] public string Login { get; set; }
        [DataMember] public string Password { get; set; }
    }

    [DataContract]
    public class JalleroEncryption
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public int KeySize { get; set; }
    }

    [DataContract]
    public class FileMask
    {
        public FileMask()
        {
        }

        public FileMask(string volumeName, string mask, bool recursive)
        {
            VolumeName = volumeName;
            Mask = mask;
            Recursive = recursive;
        }

        [DataMember] public string VolumeName { get; set; }
        [DataMember] public string Mask { get; set; }
        [DataMember] public bool Recursive { get; set; }
    }
}
