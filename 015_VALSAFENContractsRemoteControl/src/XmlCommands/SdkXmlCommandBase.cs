/*
 * Adds a user name and a wait timeout in seconds to the XML command base.
 */
namespace VALSAFEN.Contracts.RemoteControl.XmlCommands
{
	public class SdkXmlCommandBase : XmlCommandBase
	{
	    public string UserName { get; set; }
		public int WaitingTimeoutSec { get; set; }
	}
}
