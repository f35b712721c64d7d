/*
 * Converts credentials between the contract type and the client Credentials type in both
 * directions, copying the nested executor block only when it is present. The executor's login,
 * password and token can also be packed into one string for ProtectString and unpacked again.
 * Protect and UnProtect must be used as a pair because they share one field encoding.
 */
using System;
using System.Linq;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.SDK.Contracts.DataContracts;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Common.Tools
{
    public static class CredentialsHelper
    {
        /// <summary>
        /// AuthToken is read from ServerAuthToken. When Executor is null, the result's Executor is
        /// left unset.
        /// </summary>
        public static Credentials Create(this CredentialsContract contract)
        {
            var credentials = new Credentials {
                Login = contract.Login,
                Password = contract.Password,
                AuthToken = contract.ServerAuthToken,
            };

            if (contract.Executor != null)
            {
                credentials.Executor = new ExecutorCredentials
                {
                    Login = contract.Executor.Login,
                    Password = contract.Executor.Password,
                    AuthToken = contract.Executor.AuthToken
                };
            }

            return credentials;
        }

        public static CredentialsContract Create(this Credentials credentials)
        {
            var contract = new CredentialsContract
            {
                Login = credentials.Login,
                Password = credentials.Password,
                ServerAuthToken = credentials.AuthToken,
            };

            if (credentials.Executor != null)
            {
                contract.Executor = new ExecutorCredentialsContract
                {
                    Login = credentials.Executor.Login,
                    Password = credentials.Executor.Password,
                    AuthToken = credentials.Executor.AuthToken
                };
            }

            return contract;
        }

        public static CredentialsContract CreateWithOnlyPasswordOrAuthToken(this Credentials credentials)
        {
            CredentialsContract result = credentials.Create();
            // The password takes priority. With password "p" and token "t", the token is cleared.
            // With an empty password, the token is kept.
            result.ServerAuthToken = credentials.Password.IsNullOrEmpty() ? credentials.AuthToken : null;
            return result;
        }
        
        public static string Protect(ExecutorCredentials executor)
        {
            if (executor == null)
            {
                return string.Empty;
            }

            // Each field becomes dot-separated hex codes, so a ':' inside a value cannot break the
            // field split. For example, login "ab" gives "61.62".
            string protectedString = EncodeChars(executor.Login) + ":" + EncodeChars(executor.Password) + ":" + EncodeChars(executor.AuthToken);
            return ProtectString.Protect(protectedString);
        }

        public static ExecutorCredentials UnProtect(string protectedString)
        {
            if (string.IsNullOrEmpty(protectedString))
            {
                return null;
            }

            // Reverses EncodeChars for each field. An empty field has no hex parts, so it decodes
            // to "", which means a null AuthToken comes back as "" and not null.
            string[] items = ProtectString.Unprotect(protectedString).Split(':').Select(s => s.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(h => (char)int.Parse(h, System.Globalization.NumberStyles.HexNumber))).Select(chars => new string(chars.ToArray())).ToArray();
            return new ExecutorCredentials
            {
                Login = GetElem(0, items),
                Password = GetElem(1, items),
                AuthToken = GetElem(2, items)
            };
        }

        internal static string EncodeChars(string value)
        {
            // "x2" gives at least two digits. Codes above 0xFF give more, but the dots still keep
            // each code apart.
            return string.Join(".", (value ?? string.Empty).Select(ch => ((int)ch).ToString("x2")));
        }

        /// <summary>
        /// Returns null for a field index past the end, so a string with fewer than three fields
        /// still yields credentials.
        /// </summary>
        private static string GetElem(int i, string[] array)
        {
            if (array.Length <= i)
            {
                return null;
            }

            return array[i];
        }
    }
}
