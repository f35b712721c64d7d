/*
 * Serializable retry settings for opening disks: a count, a timespan and two lists of VDDK error
 * codes.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Base.VMware
{
	[Serializable]
	public class DiskOpenRetryParams
	{
		public int retryCount;
		public int retryTimespan;
		public IEnumerable<int> acceptedVddkErrorCodes;
		public IEnumerable<int> ignoredVddkErrorCodes;
	}
}
