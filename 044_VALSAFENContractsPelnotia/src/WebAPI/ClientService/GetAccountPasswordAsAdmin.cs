/*
 * Defines the call in which an administrator retrieves a backup account's password. The request
 * holds the admin credentials and the backup user name. The result returns a MethodResult, a
 * server error message, the password, and whether the account is an admin backup account. An
 * extension method maps result codes to messages.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
    /// <summary>
    /// With no Namespace set, DataContract puts these types in a default namespace built from the
    /// CLR namespace, so moving them to another namespace changes the wire contract.
    /// </summary>
    [DataContract]
    public class GetAccountPasswordAsAdminRequest
    {
        public string AdminUsername { get; set; }
        public string AdminPassword { get; set; }
        public string BackupUsername { get; set; }
    }

    [DataContract]
    public class GetAccountPasswordAsAdminResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public string ServerSideErrorMessage { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool IsAdminBackupAccount { get; set; }
    }

    public static class GetAccountPasswordAsAdminResultEnumExtensions
    {
        /// <summary>
        /// A duplicate key in this initializer would throw while the static table is built, and
        /// every Description call would then fail with a TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<GetAccountPasswordAsAdminResultEnum, string> descriptions = new Dictionary<GetAccountPasswordAsAdminResultEnum, string>
        {
            {GetAccountPasswordAsAdminResultEnum.Success, "Operation succeed."},
            {GetAccountPasswordAsAdminResultEnum.InvalidInputParameters, "Invalid input parameters."},
            {GetAccountPasswordAsAdminResultEnum.AccountIsUltrasafe, "Account is ultrasafe."},
            {GetAccountPasswordAsAdminResultEnum.AccountIsCanceledOrExpired, "Account is canceled or expired."},
            {GetAccountPasswordAsAdminResultEnum.AccountIsNotFound, "Account is not found."},
            {GetAccountPasswordAsAdminResultEnum.UnexpectedError, "Unexpected error occurred during WebMethod call."},
        };

        public static string Description(this GetAccountPasswordAsAdminResultEnum resultCode)
        {
            string description;

            if (!descriptions.TryGetValue(resultCode, out description)) { return resultCode.ToString(); }

            return description;
        }
    }
}
