/*
 * Checks whether a token is valid. The request names the token and its type, and the result
 * returns a result code and a validity flag. An extension method turns a result code into readable
 * text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Tokens
{
    [DataContract(Namespace = "datavault.example")]
    public class IsTokenValidRequest
    {
        [DataMember(IsRequired = true)]
        public string TokenCode { get; set; }
        [DataMember(IsRequired = true)]
        public TokenType TokenType { get; set; }
    }

    [DataContract(Namespace = "datavault.example")]
    public class IsTokenValidResult
    {
        [DataMember]
        public IsTokenValidResultEnum ResultCode { get; set; }
        [DataMember]
        public bool IsValid { get; set; }
    }

    public static class IsTokenValidResultEnumExtensions
    {
        private static readonly Dictionary<IsTokenValidResultEnum, string> descriptions = new Dictionary<IsTokenValidResultEnum, string>
        {
            {IsTokenValidResultEnum.Success, "Operation succeed."},
            {IsTokenValidResultEnum.InvalidInputParameters, "Invalid input parameters."},
            {IsTokenValidResultEnum.UnexpectedError, "Unexpected error occurred during WebMethod call."},
        };

        /// <summary>
        /// Looks the code up in the fixed table and falls back to the enum's ToString. A code with
        /// no entry, or an undefined value such as 42, still returns its name or digits instead of
        /// throwing.
        /// </summary>
        public static string Description(this IsTokenValidResultEnum resultCode)
        {
            string description;

            if (!descriptions.TryGetValue(resultCode, out description)) { return resultCode.ToString(); }

            return description;
        }
    }
}
