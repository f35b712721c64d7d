using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ApplicationUser
{
    /// <summary>
    /// Status of operation
    /// </summary>
    [DataContract]
    public enum GetApplicationUserResponseResult
    {
        /// <summary>
        /// Values are implicit and start at zero, so reordering or inserting members changes the
        /// numbers that callers store or compare.
        /// </summary>
        [EnumMember]
        Success,
        [EnumMember]
        InvalidUsernameOrPassword,
        [EnumMember]
        Inactive,
        [EnumMember]
        EntityTrialPeriodEnded,
        [EnumMember]
        UnexpectedError,
        [EnumMember]
        AccountIsLockedBySecurityReason,

        // The client's names for members above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] InactiveAccount = Inactive
    }
}
