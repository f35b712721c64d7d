/*
 * Pairs a lifetime span with a maximum size as a mutable value type.
 */
using System;

namespace Jalderia.Base
{
	public struct LifetimeRetention
	{
		public TimeSpan Lifetime { get; set; }

		public long MaxSize { get; set; }
	}
}
