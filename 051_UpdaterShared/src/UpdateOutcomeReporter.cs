using System;
using System.Collections.Generic;

using Operations;
using Operations.Logger;

using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.SharedContext.Logging;

namespace Updater.Shared
{
	/// <summary>
	/// Hands a client run's updater outcomes to the event pipeline.
	/// </summary>
	/// <remarks>
	/// Failure is absorbed here rather than left to the caller — reporting is outside the run's contract.
	/// </remarks>
	public partial class UpdateOutcomeReporter : Logged
	{
		private readonly IReadOnlyCollection<string> _folders;
		/// <summary>
		/// A factory, so the service signs in only after finding that something is waiting.
		/// </summary>
		private readonly Func<IReadOnlyCollection<Account>> _accounts;

		private UpdateOutcomeReporter(IReadOnlyCollection<string> folders, Func<IReadOnlyCollection<Account>> accounts)
		{
			_folders = folders;
			_accounts = accounts;
		}

		/// <summary>
		/// A report issued by the process that ran the update, on accounts it has already authenticated.
		/// </summary>
		public static UpdateOutcomeReporter ForClientRun(IReadOnlyCollection<Account> authenticated)
		{
			if (authenticated == null)
				throw new ArgumentNullException(nameof(authenticated));

			// The client run reads its own temporary folder as well, where Write puts outcomes
			// when the shared folder cannot be written.
			return new UpdateOutcomeReporter(UpdateOutcomeLocation.EverywhereAUserCanSee, () => authenticated);
		}

		/// <summary>
		/// A report issued by the service's own process, which signs in the device's accounts itself when there is
		/// something to report.
		/// </summary>
		public static UpdateOutcomeReporter ForService(IAccountRepository accounts)
		{
			if (accounts == null)
				throw new ArgumentNullException(nameof(accounts));

			// The service reads only the shared folder, since another user's temporary folder is
			// not its own.
			return new UpdateOutcomeReporter(UpdateOutcomeLocation.EverywhereTheServiceCanSee, () => SignIn(accounts));
		}

		/// <summary>
		/// Claims every outcome waiting, then submits each against the account it names.
		/// </summary>
		public void Report()
		{
			try
			{
				// Claimed before signing in, so an empty folder costs no server round trip.
				var pending = UpdateOutcome.ClaimPending(_folders);
				if (pending.Count == 0)
					return;

				using (var op = this.Operation("Reporting update outcomes"))
				{
					var authenticated = _accounts();
					if (authenticated == null || authenticated.Count == 0)
					{
						op.Warn("No account of this device could be authenticated, so nothing was reported");
						// Nothing was submitted, so the claims are released and the files stay for a later run.
						Release(pending);
						return;
					}

					// Each outcome is handed to Send with the signed-in accounts; what happens to
					// the claim after that is up to Send.
					foreach (var outcome in pending)
						Send(outcome, authenticated, op);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from claiming or signing in, is logged and swallowed
				// so the run itself is never affected.
				Log.Error(
					ex,
					"Failed to report the update outcomes");
			}
		}

		/// <summary>
		/// Signs in every account this device holds, and keeps the ones that are signed in.
		/// </summary>
		/// <remarks>
		/// One server round trip per account, and only while there is something to report. An account that fails to
		/// sign in is skipped and does not take the others down with it.
		/// </remarks>
		private static IReadOnlyCollection<Account> SignIn(IAccountRepository repository)
		{
			var result = new List<Account>();
			foreach (var account in repository.LoadAll())
			{
				try
				{
					account.RefreshInformation(false);
					// Only an account that came back holding a token counts as signed in.
					if (!string.IsNullOrEmpty(account.AuthToken))
						result.Add(account);
				}
				catch (Exception)
				{
				}
			}

			return result;
		}

		/// <summary>Releases the claims on outcomes that were not submitted, leaving their files in place.</summary>
		private static void Release(IEnumerable<UpdateOutcome> outcomes)
		{
			foreach (var outcome in outcomes)
				outcome.Dispose();
		}
	}
}
