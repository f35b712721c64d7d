/*
 * String keys for header entries, shared so that the code writing a header and the code reading it
 * agree on the same names; most carry an "sc_" prefix, while DebugTime and UserMachineName do not.
 */
namespace Jalderia.Common
{
    /// <summary>
    /// Contains constants for using them in headers
    /// </summary>
    public class CommonHeaders
    {
        /// <summary>
        /// Being const, each value is copied into every assembly that uses it at compile time, so a
        /// change here reaches those callers only after they are rebuilt, and both ends of a header
        /// must share one build.
        /// </summary>
        public const string TransactionId = "sc_tid";
        public const string Transaction = "sc_tt";
        public const string AuthTransaction = "sc_att";
        public const string AuthTransactionReason = "sc_atr";
        public const string PublicKey = "sc_pk";
        public const string AuthPublicKey = "sc_apk";
        public const string SharedKey = "sc_sk";
        public const string SharedIV = "sc_siv";
        public const string AuthenticationId = "sc_aid";
        public const string SecurityIdentifier = "sc_sid";
        public const string UserAuthorityType = "sc_auth";
        public const string Username = "sc_un";
        public const string Domain = "sc_dmn";
        public const string Password = "sc_pwd";
        public const string Permission = "sc_prms";
        public const string SspiPackageName = "sc_sspi_pn";
        public const string SspiUserName = "sc_sspi_un";
        public const string SspiToken = "sc_sspi_tn";
        public const string AdditionalInfo = "sc_adinfo";
        public const string CallerInfo = "sc_ci";
        public const string CallerShortInfo = "sc_sinf";
        public const string DebugTime = "dbg_time";
        public const string UserMachineName = "user_machine";
    }
}
