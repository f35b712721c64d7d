/*
 * Signals that a backup set file changed; it carries no message.
 */
using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    public class BackupSetFileWasChangedException : Exception
	{
		public BackupSetFileWasChangedException()
			: base()
		{
		}
	}
}
