/*
 * Narrows the inherited event collection to one computer: its search filter matches events whose
 * agent id equals the computer's Id, so the inherited Refresh loads only that agent's events.
 */
namespace Jalderia.Sdk.Directory
{
  using Jalderia.Base;
  using Jalderia.Common;
  using Jalderia.Sdk.Events;

  public sealed class ComputerEventCollection : EventCollection
  {
    #region Interface
    public ComputerEventCollection(Computer computer)
      : base(computer.Infrastructure)
    {
      this.computer = computer;
    }

    public Computer Computer {
      get {
        return computer;
      }
    }
    #endregion

    #region Implementation
    private readonly Computer computer;

    /// <summary>
    /// A new filter is built on each read, so Refresh always filters by the computer's current Id.
    /// </summary>
    protected override JalderiaSearchFilter<JalderiaEventField> EventSearchFilter {
      get {
        return new JalderiaSearchFilter<JalderiaEventField> {
          field = JalderiaEventField.AgentId,
          filterOperator = SearchFilterOperator.Equal,
          value = Computer.Id
        }  ;
      }
    }
    #endregion
  }
}
