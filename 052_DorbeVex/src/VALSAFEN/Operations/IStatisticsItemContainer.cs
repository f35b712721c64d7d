/*
 * Lets an implementer expose its OperationStatistics.Item through one read-only property.
 */
namespace Operations
{
  public interface IStatisticsItemContainer
  {
    OperationStatistics.Item StatisticsItem { get; }
  }
}
