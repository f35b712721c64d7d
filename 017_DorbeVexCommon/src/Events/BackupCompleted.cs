/*
 * Backup-finished event whose payload holds the user, backup type, summary and an optional error.
 * ErrorMessage gives that error's message, or null when no error was passed.
 */
using System;
using DorbeVex.Common.EventBus;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Common.Events {
	public class BackupCompleted : Event<BackupCompletedArgs> {

	}


	public class BackupCompletedArgs {
		public BackupCompletedArgs(string username, BackupType type, string summary, Exception error = null) {
			Username = username;
			Type = type;
			Summary = summary;
			Error = error;
		}

		public string Username { get; private set; }
		public BackupType Type { get; private set; }
		public string Summary { get; private set; }
		public Exception Error { get; private set; }

		public string ErrorMessage {
			get {
				if (Error != null)
					return Error.Message;

				return null;
			}
		}
	}
}
