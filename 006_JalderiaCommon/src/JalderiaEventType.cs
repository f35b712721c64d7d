using System;

namespace Jalderia.Common
{
	/// <summary>
	/// Values run from 0 to 3 and differ from JalderiaEventLogEntryType, so map between the two
	/// explicitly.
	/// </summary>
	[Serializable]
	public enum JalderiaEventType
	{
		Error		= 0,
		Warning		= 1,
		Information	= 2,
		Debug		= 3,
	}
}
