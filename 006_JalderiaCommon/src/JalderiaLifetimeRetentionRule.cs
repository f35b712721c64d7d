/*
 * Pairs a retention lifetime with a maximum size limit.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaLifetimeRetentionRule
	{
		public TimeSpan	lifetime;
		public long		maxSize;
	}
}
