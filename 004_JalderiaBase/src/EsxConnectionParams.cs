/*
 * Holds an ESX server name and port, set once through the constructor and read-only afterwards.
 */
namespace Jalderia.Base
{
	public sealed class EsxConnectionParams
	{
		public EsxConnectionParams(string server, int port)
		{
			Server = server;
			Port   = port;
		}

		public string Server { get; private set; }
		public int Port { get; private set; }
	}
}
