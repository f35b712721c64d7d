using VALSAFEN.Client.Core.Exceptions;


namespace DorbeVex.ObraLio.RemoteControl
{
	/// <summary>
	/// Raised for remote-control failures so callers can catch them apart from other VALSAFENException
	/// errors.
	/// </summary>
	public class RemoteControlException : VALSAFENException
	{
		public RemoteControlException(string message)
			: base(message)
		{
		}
	}
}
