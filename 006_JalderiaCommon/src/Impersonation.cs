using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Jalderia.Base.Errors;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
	/// <summary>
	/// Allows code to impersonate another user.
	/// </summary>
	public class Impersonation : IDisposable
	{
		#region Fields

		/// <summary>
		/// Win32 error codes a caller can compare with the code from the errorCode constructor or
		/// the inner Win32Exception.
		/// </summary>
		public const int ERROR_PASSWORD_EXPIRED = 1330;

		public const int ERROR_TRUSTED_DOMAIN_FAILURE = 1788;

		public const int ERROR_TRUSTED_RELATIONSHIP_FAILURE = 1789;
		/// <summary>
		/// Specifies the logon provider.
		/// </summary>
		public enum LogonProvider
		{
			/// <summary>
			/// Use the standard logon provider for the system. The default security provider is negotiate, unless you pass NULL for the domain name and the user name is not in UPN format. In this case, the default provider is NTLM.
			/// </summary>
			Default = 0
		}

		/// <summary>
		/// Specifies the type of logon operation to perform.
		/// </summary>
		public enum LogonType
		{
			/// <summary>
			/// This logon type is intended for users who will be interactively using the computer, such as a user being logged on  
			/// by a terminal server, remote shell, or similar process.
			/// This logon type has the additional expense of caching logon information for disconnected operations; 
			/// therefore, it is inappropriate for some client/server applications,
			/// such as a mail server.
			/// </summary>
			Interactive = 2,

			/// <summary>
			/// This logon type is intended for high performance servers to authenticate plaintext passwords.
			/// The LogonUser function does not cache credentials for this logon type.
			/// </summary>
			Network = 3,

			/// <summary>
			/// This logon type is intended for batch servers, where processes may be executing on behalf of a user without 
			/// their direct intervention. This type is also for higher performance servers that process many plaintext
			/// authentication attempts at a time, such as mail or Web servers. 
			/// The LogonUser function does not cache credentials for this logon type.
			/// </summary>
			Batch = 4,

			/// <summary>
			/// Indicates a service-type logon. The account provided must have the service privilege enabled. 
			/// </summary>
			Service = 5,

			/// <summary>
			/// This logon type is for GINA DLLs that log on users who will be interactively using the computer. 
			/// This logon type can generate a unique audit record that shows when the workstation was unlocked. 
			/// </summary>
			Unlock = 7,

			/// <summary>
			/// This logon type preserves the name and password in the authentication package, which allows the server to make 
			/// connections to other network servers while impersonating the client. A server can accept plaintext credentials 
			/// from a client, call LogonUser, verify that the user can access the system across the network, and still 
			/// communicate with other servers.
			/// NOTE: Windows NT:  This value is not supported. 
			/// </summary>
			NetworkCleartText = 8,

			/// <summary>
			/// This logon type allows the caller to clone its current token and specify new credentials for outbound connections.
			/// The new logon session has the same local identifier but uses different credentials for other network connections. 
			/// NOTE: This logon type is supported only by the LOGON32_PROVIDER_WINNT50 logon provider.
			/// NOTE: Windows NT:  This value is not supported. 
			/// </summary>
			NewCredentials = 9,
		}
		#endregion

		/// <summary>
		/// obtains user token
		/// </summary>
		/// <param name="username"> name of user </param>
		/// <param name="domain"> user's domain </param>
		/// <param name="password"> user's password </param>
		/// <returns>user's token</returns>
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool LogonUser(String username, String domain, String password,
											 LogonType logonType, LogonProvider logonProvider, out IntPtr userToken);

		/// <summary>
		/// Closes open handes returned by LogonUser.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private extern static bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// changes thread's current security context
		/// </summary>
		/// <param name="userToken"> token of user, under which the security context will be changed </param>
		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool ImpersonateLoggedOnUser(IntPtr userToken);

		/// <summary>
		/// Defaults to NewCredentials, which keeps the local identity and uses the given
		/// credentials for outbound network connections.
		/// </summary>
		public Impersonation(string username, string domain, string password)
			: this(username, domain, password, LogonType.NewCredentials)
		{ }

		/// <exception cref="JalderiaException">JalderiaErrorId.ImpersonationFailed</exception>
		public Impersonation(string username, string domain, string password, LogonType logonType)
		{
			// Any non-zero Win32 error becomes a JalderiaException wrapping a Win32Exception.
			var errorCode = Init(username, domain, password, logonType);

			if (errorCode != 0)
				throw GetException(errorCode);
		}

		/// <summary>
		/// Never throws on logon failure; zero in errorCode means the thread is now impersonating.
		/// </summary>
		public Impersonation(string username, string domain, string password, LogonType logonType, out int errorCode)
		{
			errorCode = Init(username, domain, password, logonType);
		}

		private int Init(string username, string domain, string password, LogonType logonType)
		{
			int result = 0;
			IntPtr token = IntPtr.Zero;
			// If the requested logon type fails, one retry is made as Interactive. The error
			// returned comes from the last attempt.
			bool logonSuccessfull = LogonUser(username, domain, password, logonType, LogonProvider.Default, out token);
			if (logonType != LogonType.Interactive && !logonSuccessfull)
				logonSuccessfull = LogonUser(username, domain, password, LogonType.Interactive, LogonProvider.Default, out token);

			if (logonSuccessfull)
			{
				try
				{
					// WindowsIdentity duplicates the token, so the raw handle is closed in finally
					// whether or not Impersonate succeeds.
					identity = new WindowsIdentity(token);
					impersonationContext = Identity.Impersonate();
				}
				finally
				{
					if (!token.Equals(IntPtr.Zero))
					{
						CloseHandle(token);
						token = IntPtr.Zero;
					}
				}
			}
			else
				result = Marshal.GetLastWin32Error();

			return result;
		}

		public static Exception GetException(int errorCode)
		{
			Win32Exception innerExc = new Win32Exception(errorCode);
			return new JalderiaException(innerExc, JalderiaErrorId.ImpersonationFailed);
		}

		/// <summary>
		/// The identity to impersonate
		/// </summary>
		public WindowsIdentity Identity { get { return identity; } }

		/// <summary>
		/// finalizer for releasing resources
		/// </summary>
		~Impersonation() { Dispose(false); }

		/// <summary>
		///  validate Credentials 
		/// </summary>
		public static bool ValidateDomainCredentials(string username, string domain, string password)
		{
			try
			{
				ContextJalderiaCredential cred = new ContextJalderiaCredential(domain, username, password);
				Impersonation im = new Impersonation(cred.UserName, cred.Domain, cred.Password, LogonType.Network);
				im.Dispose();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// revert to thread's initial security context
		/// </summary>
		public void Revert()
		{
			// After the first revert the context is null, so calling again does nothing.
			if (impersonationContext != null)
			{
				impersonationContext.Undo();
				impersonationContext.Dispose();
				impersonationContext = null;
			}
		}

		#region IDisposable

		private bool disposed;
		private WindowsImpersonationContext impersonationContext;
		private WindowsIdentity identity;

		/// <summary>
		/// Perfoms the tasks associated with liberating or resetting unmanaged resources
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// private on which the public Dispose() and destructor are based
		/// </summary>
		/// <param name="disposing"> if true, dispose curtent object </param>
		private void Dispose(bool disposing)
		{
			// Runs once, from Dispose or the finalizer: reverts the impersonation, then disposes
			// the identity.
			if (!disposed)
			{
				Revert();
				if (Identity != null)
					Identity.Dispose();

				disposed = true;
			}
		}
		#endregion
	}
}
