/*
 * Remotely shared contract with one call, which enumerates connection pools as ConnectionPoolInfo
 * items and takes a verbose flag.
 */
#region using

using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.VirtualFramework;
using Jalderia.ObjectModel.VMware.ConnectionManagement;

#endregion

namespace Jalderia.ObjectModel.VMware.ConnectionManagement
{
	[RemotingShareInterface]
	public interface IConnectionInfoRetriever
	{
		IEnumerable<ConnectionPoolInfo> EnumConnectionPools( bool verbose );
	}
}
