/*
 * Immutable pair of an update account and the verdict UpdateRunReport decided to send for it.
 */
using Updater.Shared;

namespace VALSAFEN.UpdateNotifier
{
	internal class ReportedUpdateRun
	{
		public ReportedUpdateRun(UpdateAccount account, UpdateVerdict verdict)
		{
			Account = account;
			Verdict = verdict;
		}

		public UpdateAccount Account { get; }
		public UpdateVerdict Verdict { get; }
	}
}
