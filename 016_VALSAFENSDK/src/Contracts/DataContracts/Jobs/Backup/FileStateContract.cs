/*
 * Describes one file's progress within a job as a name, status text, and total versus completed
 * byte counts.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class FileStateContract
    {
        [DataMember] public string Name { get; set; }

        [DataMember] public string Status { get; set; }

        [DataMember] public long TotalSizeBytes { get; set; }

        [DataMember] public long CompletedSizeBytes { get; set; }

        /// <summary>
        /// Puts every field on one readable line, e.g. Name: a.txt, Status: Done, TotalSizeBytes:
        /// 10, CompletedSizeBytes: 10.
        /// </summary>
        public override string ToString()
        {
            return $"Name: {Name}, Status: {Status}, TotalSizeBytes: {TotalSizeBytes}, CompletedSizeBytes: {CompletedSizeBytes}";
        }
    }
}
