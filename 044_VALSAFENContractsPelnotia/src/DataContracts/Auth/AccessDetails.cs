using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// AccessDetails
    /// </summary>
    [DataContract]
    public class AccessDetails
    {
        /// <summary>
        /// UserBeingAccessed
        /// </summary>
        [DataMember] public UserNameAndType UserBeingAccessed { get; set; }

        /// <summary>
        /// Rights
        /// </summary>
        [DataMember(IsRequired = false)]
        public AccessRights Rights { get; set; }
    }
}
