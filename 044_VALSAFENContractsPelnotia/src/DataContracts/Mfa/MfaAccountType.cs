/*
 * The two account kinds are numbered 0 and 1 in order.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    public enum MfaAccountType
    {
        [DataMember]
        BackupAccount,
        [DataMember]
        ApplicationUser,
    }
}
