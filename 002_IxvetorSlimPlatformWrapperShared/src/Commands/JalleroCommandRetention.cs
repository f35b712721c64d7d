using System;
using System.Runtime.Serialization;

namespace Ixvetor.SlimPlatform.Wrapper.Shared.Commands
{
    /// <summary>
    /// A retention command: the backups of a data catalog to remove.
    /// </summary>
    [DataContract]
    public class JalleroCommandRetention : JalleroCommandCommon
    {
        [DataMember] public string KeyId { get; set; }
        [DataMember] public Guid[] BackupIds { get; set; }
    }

    /// <summary>
    /// Lists the backup sets of a data catalog.
    /// </summary>
    [DataContract]
    public class JalleroDataCatalogEnumeratorCommand : JalleroCommandCommon
    {
    }
}
