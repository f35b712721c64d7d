/*
 * Credential sets for three kinds of hub connection: account auth by installation and token,
 * entity auth by installation, entity id and connect password, and SOAP auth by user and password.
 */
namespace VALSAFEN.Contracts.RemoteControl
{
	public class AccountHubAuthInfo
	{
		public string InstallationID 
		{
			get; set;	
		}

		public string BackupAccountAuthToken
		{
			get; set;
		}
	}

	public class EntityHubAuthInfo
	{
		public string InstallationID 
		{
			get; set;	
		}
		
		public int EntityID 
		{
			get; set;
		}

		public string EntityConnectPassword
		{
			get; set;
		}
	}

	public class SoapHubAuthInfo
	{
		public string SoapUser
		{
			get; set;
		}

		public string SoapPassword
		{
			get; set;
		}
	}
}
