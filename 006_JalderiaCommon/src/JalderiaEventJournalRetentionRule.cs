/*
 * Pairs a minimum event count with a maximum event lifetime for journal retention.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaEventJournalRetentionRule
	{
		public long   minEventCount;
		public TimeSpan maxLifetime;
	}
}
