/*
 * Flags for notification delivery; Mail, bit 0 with value 1, is the only member.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	[Flags]
	public enum JalderiaNotificationType
	{
		Mail	= 1 << 0,
	}
}
