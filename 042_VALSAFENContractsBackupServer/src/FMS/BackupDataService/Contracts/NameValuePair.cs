/*
 * A string name and value in a data contract that uses the default contract name and namespace.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.Contracts
{
    [DataContract]
    public class NameValuePair
    {
        /// <summary>
        /// Declaring the two-argument constructor removes the implicit parameterless one. This one
        /// keeps new NameValuePair() and object initializers compiling.
        /// </summary>
        public NameValuePair()
        {
            
        }
        public NameValuePair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        #region Properties

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }

        #endregion
    }
}
