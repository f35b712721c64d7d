/*
 * XML command whose constructor sets the type tag to DeleteAccountJobs; it also names a user.
 */
namespace VALSAFEN.Contracts.RemoteControl.XmlCommands
{
	public class DeleteAccountJobsXmlCommand : XmlCommandBase
	{
		public DeleteAccountJobsXmlCommand()
		{
			XmlCommandType = "DeleteAccountJobs";
		}

	    public string UserName { get; set; }
	}
}
