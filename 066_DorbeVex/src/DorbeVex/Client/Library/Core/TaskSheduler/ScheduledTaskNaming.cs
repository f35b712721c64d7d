/*
 * Builds scheduled task names for Exchange and MS SQL backups from an application caption. The
 * pattern methods return a format string whose {0} slot the name methods fill with the login.
 */
namespace DorbeVex.Client.Library.Core.TaskSheduler
{
	public static class ScheduledTaskNaming
	{
		public const string ForceIncrementalBackupArgument = "forceincrementalbackup";
		public const string ForceFullBackupArgument = "forcefullbackup";

		public static string GetExchangeTaskNamePattern(string applicationCaptionEmbedded, bool forceFullBackup)
		{
			string result = applicationCaptionEmbedded + " - Exchange Backup - {0}";
			if (forceFullBackup)
			{
				// The suffix comes after the login slot, so caption "App", login "bob" and a full
				// backup give "App - Exchange Backup - bob - FULL".
				result += " - FULL";
			}
			return result;
		}
		public static string GetMsSqlTaskNamePattern(string applicationCaptionEmbedded, bool forceFullBackup)
		{
			string result = applicationCaptionEmbedded + " - MS SQL Backup - {0}";
			if (forceFullBackup)
			{
				result += " - FULL";
			}
			return result;
		}

		public static string GetExchangeTaskName(string applicationCaptionEmbedded, string login, bool forceFullBackup)
		{
			string result = string.Format(GetExchangeTaskNamePattern(applicationCaptionEmbedded, forceFullBackup), login);
			return result;
		}
		public static string GetMsSqlTaskName(string applicationCaptionEmbedded, string login, bool forceFullBackup)
		{
			// Same shape as the Exchange name, with "MS SQL Backup" in the middle.
			string result = string.Format(GetMsSqlTaskNamePattern(applicationCaptionEmbedded, forceFullBackup), login);
			return result;
		}
	}
}
