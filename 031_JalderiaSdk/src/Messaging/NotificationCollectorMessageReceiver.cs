/*
 * Applies notification collector change messages to the infrastructure's NotificationCollectors
 * collection, matching entries by CollectorId. Local messages add the collector, and Remote
 * messages refresh the matching collector through RefreshCollector or add it when none matches.
 * Error messages remove a match. Messages of other types are skipped and every batch is reported
 * as handled.
 */
using Jalderia.Common;
using Jalderia.ObjectModel.Messaging;
using Jalderia.Sdk.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalderia.Sdk.Messaging
{
	class NotificationCollectorMessageReceiver : MessageReceiverHelper
	{
		internal NotificationCollectorMessageReceiver (Infrastructure infrastructure)
			: base (infrastructure, Properties)
		{
		}
		
		/// <summary>
		/// A fresh filter on each read, accepting only NotificationCollectorMessage from the
		/// NotificationCollector component; the setter ignores its value.
		/// </summary>
		protected static MessageFilter Filter
		{
			get
			{
				var filter = new MessageFilter();
				filter.AddCriterion(JalderiaComponentFlag.NotificationCollector, typeof(NotificationCollectorMessage));
				return filter;
			}
			private set
			{
			}
		}
		
		/// <summary>
		/// Hides the base member with new, so the constructor passes these settings to the base: a
		/// delivery delay of 1 and this class's filter.
		/// </summary>
		new private static MessageSubscriptionProperties Properties
		{
			get
			{
				return new MessageSubscriptionProperties { DeliveryDelay = 1, MessageFilter = Filter };
			}
		}
		
		protected override bool ReceiveMessagesInternal (Guid subscriptionId, IEnumerable<Message> messages)
		{
			foreach (var m in messages) {
				if (m is NotificationCollectorMessage) {
					var newCollector = ((NotificationCollectorMessage) m).Collector;
					switch (m.Origin) {
						case MessageOrigin.Local:
							Infrastructure.NotificationCollectors.AddInternal (newCollector);
							break;
						case MessageOrigin.Remote:
							if (Infrastructure.NotificationCollectors.Any ((col) => col.CollectorId == newCollector.CollectorId))
								Infrastructure.NotificationCollectors.First ((col) => col.CollectorId == newCollector.CollectorId).RefreshCollector (newCollector);
							else {
								Infrastructure.NotificationCollectors.AddInternal (newCollector);
							}
							break;
						case MessageOrigin.Error:
							if (Infrastructure.NotificationCollectors.Any ((col) => col.CollectorId == newCollector.CollectorId)) {						
								var notifCol = Infrastructure.NotificationCollectors.First ((col) => col.CollectorId == newCollector.CollectorId);
								Infrastructure.NotificationCollectors.RemoveInternal (notifCol);
							}
							break;
					}
				}
			}
			return true;
		}
	}
}
