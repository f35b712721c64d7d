/*
 * Pairs a failure reason text with the set of items that failed for that reason; both are fixed at
 * construction.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
	public class FailedItemsDetailsWithReason
	{
		public string Reason { get; }

		public FailedItemsDetails FailedItemsDetails { get; }

		public FailedItemsDetailsWithReason(string reason, FailedItemsDetails failedItemsDetails)
		{
			Reason = reason;
			FailedItemsDetails = failedItemsDetails;
		}
	}
}
