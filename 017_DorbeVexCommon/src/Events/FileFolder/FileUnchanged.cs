/*
 * Two member-less events: one carries two longs, the other a string, long and DateTime.
 */
using DorbeVex.Common.EventBus;
using System;

namespace DorbeVex.Common.Events.FileFolder {
	public class FilesUnchanged : Event<long, long> { }
	public class FileUnchanged : Event<string, long, DateTime> { }
}
