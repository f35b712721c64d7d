/*
 * Wraps a collector as just its CollectorId, captured once at construction and exposed read-only.
 */
using System;
using Jalderia.ObjectModel.Notifications;

namespace Jalderia.Sdk.Notifications
{
    public class NotificationStreamCollector
    {
        private readonly Guid collectorId;

        public NotificationStreamCollector(NotificationCollector collector)
        {
            this.collectorId = collector.CollectorId;
        }

        public Guid CollectorId
        {
            get { return this.collectorId; }
        }
    }
}
