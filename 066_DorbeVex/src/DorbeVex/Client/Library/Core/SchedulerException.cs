/*
 * Exception type for scheduler failures, optionally wrapping the exception that caused it.
 */
using System;

namespace DorbeVex.Client.Library.Core
{
	public class SchedulerException: Exception
	{
		public SchedulerException(string message) :base(message)
		{
		}

		public SchedulerException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
