using System;
using System.Runtime.InteropServices;
using DorbeVex.Common;

namespace DorbeVex.Client.Library
{
	/// <summary>
	/// Static helper for asking the operating system whether the computer is online; the private
	/// constructor keeps it from being instantiated.
	/// </summary>
	public class InternetConnection
	{
		#region API
		[DllImport("wininet.dll")]
		private static extern bool InternetGetConnectedState(out InternetGetConnectedStateFlags description, int reservedValue);

		[Flags]
		private enum InternetGetConnectedStateFlags
		{
			INTERNET_CONNECTION_MODEM = 1, // local system uses a modem to connect to the Internet. 
			INTERNET_CONNECTION_LAN = 2, // local system uses a local area network to connect to the Internet. 
			INTERNET_CONNECTION_PROXY = 4, // local system uses a proxy server to connect to the Internet. 
			INTERNET_CONNECTION_RAS_INSTALLED = 16, // local system has RAS installed. 
			INTERNET_CONNECTION_OFFLINE = 32, // local system is in offline mode. 
			INTERNET_CONNECTION_CONFIGURED = 64, // local system has a valid connection to the Internet, but it might or might not be currently connected. 
		}
		#endregion

		private InternetConnection()
		{
		}

		/// <summary>
		/// Checks for an active Internet connection.
		/// </summary>
		/// <returns>[<b>true</b>] if an Internet connection is active, else [<b>false</b>].</returns>
		public static bool CheckInternetConnection()
		{
			// Any failure of the native call, such as wininet.dll being unavailable, is logged and
			// reported as offline rather than thrown.
			try
			{
				InternetGetConnectedStateFlags connectionDescription;
				// The reserved argument must be zero. The flags are only logged; the result
				// depends on the boolean return value alone.
				bool result = InternetGetConnectedState(out connectionDescription, 0);
				SysLog.Debug("Internet connection state = [{0}], flags = [{1}]", result, connectionDescription.ToString());

				return result;
			}
			catch (Exception e)
			{
				SysLog.Error(e,"Error checking internet connection");
				return false;
			}
		}
	}
}
