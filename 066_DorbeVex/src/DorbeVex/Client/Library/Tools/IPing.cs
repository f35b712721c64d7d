/*
 * Returns a request for pinging and leaves sending it and reading the response to the caller.
 */
using System.Net;

namespace DorbeVex.Client.Library.Tools
{
	public interface IPing
	{
		WebRequest PingRequest();
	}
}
