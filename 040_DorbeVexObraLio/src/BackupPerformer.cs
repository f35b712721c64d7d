/*
 * Base for backup runs that upload sets of files to a cloud target while honouring an optional end
 * time. The constructor checks its three dependencies and, when the request has an end time,
 * starts a one-shot timer for the remaining span. When the timer fires, a warning is raised on the
 * event bus and a flag is set under a lock. Derived classes call AssemblePackageAndUpload for each
 * batch. Once the flag is set, that method returns false without uploading unless ignoreEndTime is
 * set, and it reports upload failures as Error events.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.EventBus;
using DorbeVex.Common.Logging;
using Operations.Logger;
using DorbeVex.ObraLio.Events;
using DorbeVex.ObraLio.Transfer;
using Timer = System.Threading.Timer;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio
{
	public abstract class BackupPerformer
	{
		protected readonly Account account;
		protected readonly BackupRequest request;
		protected readonly IEventBus eventBus;
		/// <summary>
		/// Written on the timer's thread and read by AssemblePackageAndUpload, both under
		/// _endTimeLock.
		/// </summary>
		protected bool endTimeReached;
		private readonly object _endTimeLock = new object();
		private static readonly ILog _log = LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private Timer _endTimeNotificationTimer;
		/// <summary>
		/// When a derived class sets this, the end-time flag is not checked and uploads go on past
		/// the end time.
		/// </summary>
		protected bool ignoreEndTime;

		protected BackupPerformer(Account account, BackupRequest request, IEventBus eventBus)
		{
			if (account == null)
			{
				throw new ArgumentNullException("account");
			}

			if (request == null)
			{
				throw new ArgumentNullException("request");
			}

			if (eventBus == null)
			{
				throw new ArgumentNullException("eventBus");
			}

			this.account = account;
			this.request = request;
			this.eventBus = eventBus;

			if (request.HasEndTime)
			{
				// A period of TimeSpan.Zero makes the timer fire once, after EndTimeLeft, on a
				// thread-pool thread.
				_endTimeNotificationTimer = new Timer(OnEndTimeReached, null, request.EndTimeLeft, TimeSpan.Zero);
			}
		}

		private void NotifyEndTimeReached()
		{
			this.eventBus.Event<Warn>().Raise("Backup end time reached.");

			lock (this._endTimeLock)
			{
				this.endTimeReached = true;
			}
		}

		/// <summary>
		/// Returns true only when UploadBackupsetFiles finishes without throwing. It returns false
		/// when the end time has passed, or when the upload throws, after logging the exception.
		/// </summary>
		protected bool AssemblePackageAndUpload(Cloud toCloud, IList<DataUnit> backupsetFiles, IStop stop)
		{
			if (!this.ignoreEndTime)
			{
				lock (this._endTimeLock)
				{
					if (this.endTimeReached)
					{
						return false;
					}
				}
			}

			try
			{
				toCloud.UploadBackupsetFiles(backupsetFiles, stop);
				return true;
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Failed upload files to cloud", new object[0]);

				// An EndpointNotFoundException is reported with the localized endpoint-not-found
				// resource text; any other exception is reported by its own message.
				eventBus.Event<Error>().Raise(ex is System.ServiceModel.EndpointNotFoundException ? Common.Resources.EndPointNotFound : ex.Message);
				return false;
			}
		}

		private void OnEndTimeReached(object state)
		{            
			NotifyEndTimeReached();
		}
	}
}
