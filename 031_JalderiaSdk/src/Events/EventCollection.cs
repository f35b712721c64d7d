/*
 * Loads events from the event manager through a search filter and merges them into the cached list
 * under Latch. Derived collections can supply the filter by overriding EventSearchFilter.
 */
namespace Jalderia.Sdk.Events
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Diagnostics;
  using Jalderia.Base.Tracing;
  using Jalderia.Common;

  public class EventCollection : InfrastructureEnumerable<Event>
  {
    #region Interface

    public EventCollection(Infrastructure infrastructure): base(infrastructure) {}

    public override void Refresh()
    {
      lock (Latch) {
        var newEvents = Infrastructure.EventManager.EnumEvents(null, EventSearchFilter, null);
        foreach (var eventInfo in newEvents) {
          var newEvent = new Event(Infrastructure, eventInfo);
          // An event that matches an existing entry by Oid and creation time only refreshes that
          // entry's EventInfo and keeps its object; events that are no longer returned are never
          // removed.
          if (List.Any(e => e.Oid == eventInfo.eventOid && e.CreationTime == eventInfo.creationTime))
            List.First(e => e.Oid == eventInfo.eventOid && e.CreationTime == eventInfo.creationTime).EventInfo = newEvent.EventInfo;
          else
            List.Add(newEvent);
        }
        Infrastructure.TraceSource.TraceMessage(TraceEventType.Information, "events collection has been refreshed, events count:{0}", List.Count);
      }
    }
    #endregion

    #region Implementation
    internal EventCollection(Infrastructure infrastructure, JalderiaSearchFilter<JalderiaEventField> filter): base(infrastructure)
    {
      EventSearchFilter = filter;
    }

    /// <summary>
    /// Null when the collection is built through the public constructor and a derived class does
    /// not override this property.
    /// </summary>
    protected virtual JalderiaSearchFilter<JalderiaEventField> EventSearchFilter {
      get;
      private set;
    }
    #endregion
  }
}
