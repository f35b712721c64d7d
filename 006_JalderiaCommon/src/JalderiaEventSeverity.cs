/*
 * Ranks event severity, with lower numbers meaning higher severity, so High is 0.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public enum JalderiaEventSeverity
	{
		High	= 0,
		Medium	= 1,
		Low		= 2,
	}
}
