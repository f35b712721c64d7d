/*
 * Converts credentials between the service contract and the client's own type, and packs executor
 * credentials into one protected string and back.
 */
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.SDK.Contracts.DataContracts;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Linq;

namespace VALSAFEN.Client.Core.Tools
{
	public static class CredentialsHelper
	{
		/// <summary>
		/// Copies field for field; the contract's ServerAuthToken maps to AuthToken, and Executor
		/// is copied only when present, otherwise left unset.
		/// </summary>
		public static Credentials Create(this CredentialsContract contract)
		{
			var result = new Credentials
			{
				Login = contract.Login,
				Password = contract.Password,
				AuthToken = contract.ServerAuthToken,
			};
			if (contract.Executor != null)
			{
				var executor = contract.Executor;
				result.Executor = new ExecutorCredentials
				{
					Login = executor.Login,
					Password = executor.Password,
					AuthToken = executor.AuthToken,
				};
			}
			return result;
		}

		public static CredentialsContract Create(this Credentials credentials)
		{
			var result = new CredentialsContract
			{
				Login = credentials.Login,
				Password = credentials.Password,
				ServerAuthToken = credentials.AuthToken,
			};
			if (credentials.Executor != null)
			{
				var executor = credentials.Executor;
				result.Executor = new ExecutorCredentialsContract
				{
					Login = executor.Login,
					Password = executor.Password,
					AuthToken = executor.AuthToken,
				};
			}
			return result;
		}

		public static CredentialsContract CreateWithOnlyPasswordOrAuthToken(this Credentials credentials)
		{
			var result = credentials.Create();
			// The token is kept only when no password is set; when both a password and a token
			// exist, the result carries only the password.
			result.ServerAuthToken = credentials.Password.IsNullOrEmpty() ? credentials.AuthToken : null;
			return result;
		}

		public static string Protect(ExecutorCredentials executor)
		{
			// Each character becomes its hexadecimal code, and the codes are joined with dots,
			// e.g. "ab" becomes "61.62"; hex digits never contain ':' or '.', so both separators
			// stay unambiguous.
			Func<string, string> ToHex = (str) => string.Join(".", (str ?? string.Empty).Select(p => ((int)p).ToString("X")));
			if (executor == null)
			{
				return string.Empty;
			}
			var unprotectedString = string.Join(":", new[] { ToHex(executor.Login), ToHex(executor.Password), ToHex(executor.AuthToken) });
			return ProtectString.Protect(unprotectedString);
		}

		public static ExecutorCredentials UnProtect(string protectedString)
		{
			// Empty input maps back to null, mirroring the empty string Protect returns for a null
			// executor. Fields that were null come back as empty strings, and missing parts as
			// null.
			if (string.IsNullOrEmpty(protectedString))
				return null;
			var credentials = ProtectString.Unprotect(protectedString).Split(':')
				.Select(p => p.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(ch => (char)int.Parse(ch, System.Globalization.NumberStyles.HexNumber)))
				.Select(p => new string(p.ToArray())).ToArray();

			Func<int, string> Get = (i) => credentials.Length > i ? credentials[i] : null;

			return new ExecutorCredentials()
			{
				Login = Get(0),
				Password = Get(1),
				AuthToken = Get(2),
			};
		}
	}
}
