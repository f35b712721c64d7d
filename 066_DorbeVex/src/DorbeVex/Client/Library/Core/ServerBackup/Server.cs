/*
 * Represents an Exchange server node in the container tree; ServerManager groups ExchangeDatabase
 * children under it by the last segment of a writer component's logical path, and its type is
 * fixed to MsExchange.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using DorbeVex.Client.Library.Core.ShadowCopy;

namespace DorbeVex.Client.Library.Core.ServerBackup
{
	public class Server : ContainerDataUnit
	{
		private OperationType serverType;

		public Server( string name )
			: base( name )
		{
			SetServerType( OperationType.MsExchange );
		}

		public OperationType ServerType
		{
			get
			{
				return serverType;
			}
		}

		private void SetServerType( OperationType value )
		{
			serverType = value;
		}

		public override bool Exists()
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
