/*
 * Lists the event properties a notification filter can test, numbered 0 to 10 implicitly.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public enum JalderiaNotificationEventFilterCriterion
	{
		EventId,
		Type,
		Severity,
		SourceName,
		PolicyName,
		PolicyType,
		PolicyId,
		ComponentFlag,
		SourceRole,
		StorageName,
		StorageId
	}
}
