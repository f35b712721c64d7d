/*
 * Declares types shared by client service calls: file and file-version records, a serializable
 * key-value pair, a holder for a system name, and a request and response that check a list of
 * entity ids. The validation request sends an authentication token with the ids, and the response
 * returns a result code and the ids that are valid.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
    /// <summary>
    /// Inside this namespace, FileInfo and KeyValuePair take precedence over same-named types
    /// brought in by using directives, such as System.IO.FileInfo and the generic KeyValuePair in
    /// System.Collections.Generic, so code here gets these contract classes.
    /// </summary>
    [System.Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class FileInfo
    {
        [DataMember]
        public FileItemType Type { get; set; }
        [DataMember]
        public long FileID { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public long FileSize { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public string Path { get; set; }
        [DataMember]
        public System.DateTime BackupDate { get; set; }
        [DataMember]
        public long DeltaDetailsID { get; set; }
    }
    [System.Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class FileVersion
    {
        [DataMember]
        public long FileDetailsID { get; set; }
        [DataMember]
        public long FileListID { get; set; }
        [DataMember]
        public long DeltaDetailsID { get; set; }
        [DataMember]
        public System.DateTime VersionDate { get; set; }
        [DataMember]
        public long Size { get; set; }
        [DataMember]
        public System.DateTime BackupDate { get; set; }
        [DataMember]
        public long FileVersionID { get; set; }
    }
    [DataContract]
    public class KeyValuePair<T1, T2>
    {
        /// <summary>
        /// Leaves Key and Value at their defaults, for code that creates the pair first and sets
        /// its members afterwards.
        /// </summary>
        public KeyValuePair()
        {
        }
        public KeyValuePair(T1 key, T2 value)
        {
            Key = key;
            Value = value;
        }

        [DataMember]
        public T1 Key { get; set; }
        [DataMember]
        public T2 Value { get; set; }
    }
    [System.Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class SystemInfo
    {
        [DataMember]
        public string SystemName { get; set; }
    }
    [System.Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class MonitoredEntitiesValidationRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }
        [DataMember]
        public int[] EntityIds { get; set; }
    }
    [System.Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class MonitoredEntitiesValidationResponse
    {
        [DataMember]
        public MonitoredEntitiesValidationResult Result { get; set; }
        [DataMember]
        public int[] ValidEntityIds { get; set; }
    }
}
