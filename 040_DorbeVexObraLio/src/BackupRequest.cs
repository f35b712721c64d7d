/*
 * Holds the credentials, backup type and optional end time of one backup run. A default DateTime
 * means there is no end time. An end time already in the past at construction is moved one day
 * ahead, so a time of day refers to its next occurrence. Two requests are equal when their types
 * match and their logins match ignoring case, and the hash is built on the same terms.
 */
using System;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio
{
	public class BackupRequest
	{
		private readonly BackupType backupType;
		private readonly Credentials credentials;
		private readonly DateTime endTime;

		public BackupRequest(Credentials credentials, BackupType backupType, DateTime endTime)
		{
			if (credentials == null)
			{
				throw new ArgumentNullException("credentials");
			}

			this.credentials = credentials;
			this.backupType = backupType;
			this.endTime = endTime;

            // Example: a request created at 22:00 with an end of 06:00 today gets 06:00 tomorrow.
            // Only one day is added, so an end more than a day in the past stays in the past.
            if (endTime!=default(DateTime) && endTime < DateTime.Now)
                this.endTime = endTime.AddDays(1);
		}

		public Credentials Credentials
		{
			get { return credentials; }
		}

		public BackupType BackupType
		{
			get { return backupType; }
		}

		public bool HasEndTime
		{
			get { return this.EndTime != default(DateTime); }
		}

		public DateTime EndTime
		{
			get { return endTime; }
		}

		public bool EndTimeReached
		{
			get { return this.HasEndTime && this.EndTime < DateTime.Now; }
		}

		public TimeSpan EndTimeLeft
		{
			// Negative once the end time has passed.
			get { return this.EndTime - DateTime.Now; }
		}

		private bool Equals(BackupRequest other)
		{
			return backupType.Equals(other.backupType) && credentials.Login.Equals(other.credentials.Login, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((BackupRequest) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The login is hashed case-insensitively, as Equals compares it.
				return (backupType.GetHashCode()*397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(credentials.Login);
			}
		}
	}
}
