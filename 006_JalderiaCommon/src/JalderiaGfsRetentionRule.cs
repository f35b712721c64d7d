/*
 * Holds decimation intervals alongside an int array of maximum interval indexes.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaGfsRetentionRule
	{
		public TimeSpan[]	decimationIntervals;
		public int[]		maxIntervalIndex;
	}
}
