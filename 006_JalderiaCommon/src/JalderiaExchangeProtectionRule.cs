/*
 * Lists item paths to protect, with a target storage id and three on/off switches.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaExchangeProtectionRule
	{
		public string[]	itemPath;
		public bool		replica;
		public bool		blockSios;
		public bool		logShipping;
		public Guid		storageId;
	}
}
