using System;
using System.Collections.Generic;
using System.Linq;

using Operations;

using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace Updater.Shared
{
	public partial class UpdateOutcomeReporter
	{
		/// <summary>
		/// Submits one outcome as a client update event through the account it names; a submitted outcome's file is
		/// removed, and one that could not be submitted is released and stays for a later run.
		/// </summary>
		private static void Send(UpdateOutcome outcome, IReadOnlyCollection<Account> authenticated, Operation op)
		{
			var account = authenticated.FirstOrDefault(a => string.Equals(a.Login, outcome.AccountName, StringComparison.OrdinalIgnoreCase));
			if (account == null)
			{
				op.Warn("No signed-in account " + outcome.AccountName + " to report the update outcome through");
				outcome.Dispose();
				return;
			}

			try
			{
				new CentralManagementEventSender(account).SendClientUpdateEvent(new IncomingClientUpdateEvent
				{
					ClientUpdateEventType = outcome.Succeeded ? ClientUpdateEventType.UpdateCompleted : ClientUpdateEventType.UpdateFailed,
					ClientDate = new DateTimeOffset(DateTime.SpecifyKind(outcome.CompletedUtc, DateTimeKind.Utc)),
					ProductName = outcome.ProductName,
					TargetVersion = outcome.TargetVersion,
					ExitCode = outcome.HasExitCode ? outcome.ExitCode : (int?)null,
					Summary = outcome.Summary
				});
				outcome.Delete();
			}
			catch (Exception ex)
			{
				op.Error(ex, account.Login + " - Error while reporting the update outcome");
				outcome.Dispose();
			}
		}
	}
}
