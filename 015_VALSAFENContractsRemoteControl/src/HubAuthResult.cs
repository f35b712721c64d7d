/*
 * Outcome of a hub authentication attempt, with free-text details.
 */
namespace VALSAFEN.Contracts.RemoteControl
{
	public class HubAuthResult
	{
		public bool Succeeded 
		{
			get; set;
		}

		public string Details
		{
			get; set;
		}
	}

}
