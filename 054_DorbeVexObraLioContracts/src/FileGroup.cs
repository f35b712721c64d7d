/*
 * Files grouped under one failure reason, as returned by IAgent.GetFailedFiles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public class FileGroup
    {
        public FileGroup(string reason, IEnumerable<string> files)
        {
            this.Reason = reason;
            this.Files = files?.ToArray();
        }

        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public string[] Files { get; set; }

        /// <summary>
        /// A null Files gives 0; otherwise Count() on the array gives its length.
        /// </summary>
        public int FilesCount => this.Files?.Count() ?? default(int);
    }
}
