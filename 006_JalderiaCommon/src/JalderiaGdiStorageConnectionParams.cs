/*
 * Holds the server, port and base URI used to reach a storage service.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaGdiStorageConnectionParams
	{
		public string	server;
		public int		port;
		public string	baseUri;
	}
}
