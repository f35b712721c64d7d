/*
 * Collects update verdicts per login during a run and reports them as client update check events.
 * Record keeps the best verdict per login and RecordAuthenticationFailure the first failing login;
 * Decide turns both into ReportedUpdateRun entries, and Send delivers each one, logging send
 * errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.UpdateNotifier;
using Updater.Shared;
using System.Diagnostics.CodeAnalysis;
using Operations;
using Operations.Logger;

namespace VALSAFEN.UpdateNotifier
{
	internal class UpdateRunReport
	{
		private readonly string m_ClientInstallationId;
		/// <summary>
		/// Keys ignore case, so verdicts for "Alice" and "alice" are merged.
		/// </summary>
		private readonly Dictionary<string, UpdateVerdict> m_AccountVerdicts = new(StringComparer.OrdinalIgnoreCase);
		private string m_AuthFailureLogin;

		public UpdateRunReport(string clientInstallationId)
		{
			m_ClientInstallationId = clientInstallationId;
		}

		public void Record(string login, UpdateVerdict verdict)
		{
			if (string.IsNullOrEmpty(login) || verdict == null)
				return;

			m_AccountVerdicts.TryGetValue(login, out var previous);
			// On a login's first record previous is null; later records are combined through
			// UpdateVerdict.Best.
			m_AccountVerdicts[login] = UpdateVerdict.Best(previous, verdict);
		}

		public void RecordAuthenticationFailure(string login)
		{
			// Only the first failing login is kept; later calls change nothing.
			m_AuthFailureLogin ??= login;
		}

		internal IReadOnlyCollection<ReportedUpdateRun> Decide(
			IReadOnlyCollection<UpdateAccount> accounts)
		{
			var runs = new List<ReportedUpdateRun>();
			if (accounts == null || !accounts.Any())
				return runs;

			foreach (var verdict in m_AccountVerdicts)
			{
				// NoRun verdicts, and verdicts whose login matches no given account, produce no
				// event.
				if (verdict.Value.Kind == UpdateVerdict.Kinds.NoRun)
					continue;

				var account = accounts.FirstOrDefault(a => a.Account.Login == verdict.Key);
				if (account == null)
					continue;

				runs.Add(new ReportedUpdateRun(account, verdict.Value));
			}

			// An authentication failure adds one CheckFailed run with the Authentication gate,
			// attached to the first account.
			if (m_AuthFailureLogin != null)
				runs.Add(new ReportedUpdateRun(
					accounts.First(),
					UpdateVerdict.CheckFailed(UpdateGate.Authentication, m_AuthFailureLogin)));

			return runs;
		}

		public void Send(IReadOnlyCollection<UpdateAccount> accounts)
		{
			var runs = Decide(accounts);
			if (!runs.Any())
				return;

			using var op = Program.Log.Operation(nameof(Send));

			foreach (var run in runs)
				SendCheckAt(op, run.Account.Account, run.Verdict);
		}

		private void SendCheckAt(Operation operation, Account account, UpdateVerdict verdict)
		{
			try
			{
				new CentralManagementEventSender(account).SendClientUpdateCheckEvent(
					m_ClientInstallationId,
					verdict.TargetVersion,
					ToEventType(verdict.Kind),
					ToGate(verdict.Gate),
					ToAvailableFrom(verdict.AvailableFrom),
					verdict.Detail,
					DateTimeOffset.Now);

				operation.Info(string.Format("Sent ClientUpdateCheckAt {1} for account {0}", account.Login, verdict));
			}
			catch (Exception ex)
			{
				operation.Error(ex, account.Login + " - Error while sending ClientUpdateCheckAt");
			}
		}

		internal static ClientUpdateEventType ToEventType(UpdateVerdict.Kinds kind)
		{
			// Every kind other than UpToDate and Eligible is reported as a failed check.
			return kind switch
			{
				UpdateVerdict.Kinds.UpToDate => ClientUpdateEventType.UpToDate,
				UpdateVerdict.Kinds.Eligible => ClientUpdateEventType.UpdateAvailable,
				_ => ClientUpdateEventType.CheckFailed
			};
		}

		internal static ClientUpdateGate? ToGate(UpdateGate? gate)
		{
			// Maps by member name; a null gate, or a name ClientUpdateGate lacks, gives null.
			return gate.HasValue && Enum.TryParse(gate.Value.ToString(), out ClientUpdateGate value) ? value : null;
		}

		internal static DateTimeOffset? ToAvailableFrom(DateTime? availableFrom)
		{
			// Labels the value local whatever its Kind, so a Utc value keeps its clock reading but
			// takes the local offset.
			return availableFrom == null
				? null
				: new DateTimeOffset(DateTime.SpecifyKind(availableFrom.Value, DateTimeKind.Local));
		}
	}
}
