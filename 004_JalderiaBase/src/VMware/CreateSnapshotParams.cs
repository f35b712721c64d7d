/*
 * Serializable retry settings for creating snapshots: a count, a timespan, and a quiesce flag for
 * the last retry.
 */
using System;

namespace Jalderia.Base.VMware
{
	[Serializable]
	public class CreateSnapshotParams
	{
		public int retryCount;
		public int retryTimespan;
		public bool quiesceLastRetry;
	}
}
