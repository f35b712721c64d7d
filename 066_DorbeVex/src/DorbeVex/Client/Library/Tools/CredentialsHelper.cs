/*
 * Converts between Credentials and CredentialsContract in both directions, copying the login,
 * password and auth token and, when present, an executor block. It also packs executor credentials
 * into a protected string and unpacks them again. Protect hex-encodes each field, joins the fields
 * and passes the text to ProtectString. UnProtect reverses those steps, so both methods must agree
 * on the separators, the field order and the hex format.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using VALSAFEN.SDK.Contracts.DataContracts;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Tools {
    public static class CredentialsHelper {
        /// <summary>
        /// AuthToken maps to ServerAuthToken. When the contract has no executor, Executor is left
        /// unset.
        /// </summary>
        public static Credentials Create([NotNull] this CredentialsContract contract) {
            var result = new Credentials {
                Login = contract.Login,
                Password = contract.Password,
                AuthToken = contract.ServerAuthToken
            };
            if (contract.Executor != null) {
                var executorCredentials = contract.Executor;
                result.Executor = new ExecutorCredentials {
                    Login = executorCredentials.Login,
                    Password = executorCredentials.Password,
                    AuthToken = executorCredentials.AuthToken
                };
            }

            return result;
        }

        public static CredentialsContract Create([NotNull] this Credentials credentials) {
            var result = new CredentialsContract {
                Login = credentials.Login,
                Password = credentials.Password,
                ServerAuthToken = credentials.AuthToken
            };
            if (credentials.Executor != null) {
                var executorCredentials = credentials.Executor;
                result.Executor = new ExecutorCredentialsContract {
                    Login = executorCredentials.Login,
                    Password = executorCredentials.Password,
                    AuthToken = executorCredentials.AuthToken
                };
            }

            return result;
        }

        /// <summary>
        /// This starts from a full copy made by Create, so Login, Password and Executor are kept
        /// unchanged.
        /// </summary>
        public static CredentialsContract CreateWithOnlyPasswordOrAuthToken([NotNull] this Credentials credentials) {
            var result = credentials.Create();
            // The token is kept only when Password.IsNullOrEmpty() is true. For example, a
            // password of "x" with token "t" gives null, while a password of "" gives "t".
            result.ServerAuthToken = credentials.Password.IsNullOrEmpty()
                ? credentials.AuthToken
                : null;
            return result;
        }

        public static string Protect([CanBeNull] ExecutorCredentials executor) {
            string ToHex(string source)
            {
                // Each character becomes its code as uppercase hex padded to three digits, joined
                // by dots. For example, "Ab" becomes "041.062". This keeps ':' and '.' out of the
                // payload.
                return string.Join(".", (source ?? string.Empty).Select(c => ((int) c).ToString("X3")));
            }

            // An empty string is what UnProtect maps back to null.
            if (executor == null) {
                return string.Empty;
            }
                
            // The field order is login, password, token, and it must match Part(0), Part(1) and
            // Part(2) in UnProtect.
            var password = ToHex(executor.Login) + ":" + ToHex(executor.Password) + ":" + ToHex(executor.AuthToken);
            return VALSAFEN.Client.Core.Secure.ProtectString.Protect(password);
        }

        public static ExecutorCredentials UnProtect(string protectedString) {
            if (string.IsNullOrEmpty(protectedString)) {
                return null;
            }
            // The text is split on ':' and then each section on '.'. Empty entries are dropped, so
            // an empty section becomes "" instead of reaching int.Parse. Each piece is read as a
            // hex character code, so "041.062" becomes "Ab", and a piece that is not hex throws.
            var credentialParts = VALSAFEN.Client.Core.Secure.ProtectString.Unprotect(protectedString)
                .Split(':')
                .Select(src => src.Split(new[] {'.'}, StringSplitOptions.RemoveEmptyEntries).Select(c => (char) int.Parse(c, System.Globalization.NumberStyles.HexNumber)).ToArray())
                .Select(part => new string(part.ToArray()))
                .ToArray();

            string Part(int index) {
                // A missing section reads as null. A field that was null when protected comes back
                // as "", because ToHex encoded it as an empty section.
                return credentialParts.Length <= index ? null : credentialParts[index];
            }

            return new ExecutorCredentials {
                Login = Part(0),
                Password = Part(1),
                AuthToken = Part(2)
            };
        }
    }
}
