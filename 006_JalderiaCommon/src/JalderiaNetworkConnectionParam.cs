/*
 * Holds only the server name for a network connection.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaNetworkConnectionParam
	{
		public string server;
	}
}
