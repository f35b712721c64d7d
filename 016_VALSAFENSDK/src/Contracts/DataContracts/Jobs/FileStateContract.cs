/*
 * Per-file progress entry holding a name, a status text, total bytes and completed bytes.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class FileStateContract
    {
        /// <summary>
        /// Returns a one-line summary, for example "Name: a.txt, Status: Done, TotalSizeBytes: 100,
        /// CompletedSizeBytes: 100".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: {0}, Status: {1}, TotalSizeBytes: {2}, CompletedSizeBytes: {3}", Name, Status, TotalSizeBytes, CompletedSizeBytes);
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public long TotalSizeBytes { get; set; }

        [DataMember]
        public long CompletedSizeBytes { get; set; }
    }
}
