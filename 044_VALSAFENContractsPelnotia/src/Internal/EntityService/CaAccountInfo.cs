using System;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    /// <summary>
    /// Account record for the external CloudAlly service. Not a data contract, so it is never
    /// serialized over WCF.
    /// </summary>
    public class CaAccountInfo
    {
        /// <summary>
        /// ID of the account along with the UD field value
        /// </summary>
        public int CloudAllyAccountId { get; set; }
        public int EntityID { get; set; }
        /// <summary>
        /// Client’s username
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Client’s password
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// Client’s email
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        ///  The date the account was created
        /// </summary>
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// The date the account was canceled
        /// </summary>
        public DateTime? CancelDate { get; set; }
        /// <summary>
        /// The location of the Cloud Ally data center the account is homed in
        /// </summary>
        public string DataCenterLocation { get; set; }
        /// <summary>
        /// Links this account to its CaIntegrator record.
        /// </summary>
        public int CloudAllyIntegratorId { get; set; }
    }
}
