/*
 * Base of the XML commands: each subclass sets XmlCommandType, and a CompletedCallbackUrl may be
 * set as well.
 */
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.RemoteControl.XmlCommands
{
	public class XmlCommandBase
	{
		public string XmlCommandType { get; set; }
	    public string CompletedCallbackUrl { get; set; }
	}
}
