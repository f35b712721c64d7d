/*
 * These are bit flags, so audiences combine: AllDashAdmins | IndividualAccounts is 5. No member is
 * zero, so an empty set has no name.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Sso
{
    [Flags, DataContract]
    public enum SsoAudiences
    {
        [EnumMember]
        AllDashAdmins = 1,

        [EnumMember]
        AllBackupAccounts = 2,

        [EnumMember]
        IndividualAccounts = 4,
    }
}
