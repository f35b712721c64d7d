/*
 * Holds the mail recipients and the subject line for a message.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaMailMessageRule
	{
		public string	mailRecipients;
		public string	subject;
	}
}
