/*
 * Data contract that pairs a file name with the error text for that file.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class FileError
    {
        [DataMember]
        public string File { get; set; }

        [DataMember]
        public string Error { get; set; }
    }
}
