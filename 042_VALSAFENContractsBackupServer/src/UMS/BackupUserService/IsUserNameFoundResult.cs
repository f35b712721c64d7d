/*
 * Carries the reply to a user-name lookup: the MethodResult that IMethodResultKeeperStrict
 * requires, plus a flag for whether the name was found.
 */
using VALSAFEN.Contracts.Shared;
using System.Runtime.Serialization;
namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Namespace = "vault-service.example")]
    public class IsUserNameFoundResult : IMethodResultKeeperStrict
    {
        #region IMethodResultKeeper Members

        [DataMember]
        public MethodResult Result
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// If the reply leaves out this member, the bool keeps its default of false and reads as
        /// not found.
        /// </summary>
        [DataMember]
        public bool IsFound
        {
            get;
            set;
        }
    }
}
