/*
 * Carries a sender object and an Exception for a mail operation.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaMailArgs
	{
		public object Sender;
		public Exception Error;
	}
}
