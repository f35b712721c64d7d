/*
 * Applies endpoint change messages to the infrastructure's Endpoints collection, matching entries
 * by endpoint type and host. Local messages add, Remote messages refresh an existing match, and
 * Error messages remove one. Other message types are skipped and every batch is reported as
 * handled.
 */
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.Base.Tracing;
using Jalderia.ObjectModel.Directory;
using Jalderia.ObjectModel.Notifications;
using Jalderia.ObjectModel.Messaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Jalderia.Sdk.Security;
using Jalderia.Sdk.Notifications;

namespace Jalderia.Sdk.Messaging
{
	class EndpointMessageReceiver : MessageReceiverHelper
	{
		internal EndpointMessageReceiver (Infrastructure infrastructure)
			: base (infrastructure, Properties)
		{
		}
		
		/// <summary>
		/// Two criteria accept EndPointMessage from both the Tool and the Computer components, so
		/// endpoint changes from either source reach this receiver.
		/// </summary>
		protected static MessageFilter Filter
		{
			get
			{
				var filter = new MessageFilter();
				filter.AddCriterion(JalderiaComponentFlag.Tool, typeof(EndPointMessage));
				filter.AddCriterion(JalderiaComponentFlag.Computer, typeof(EndPointMessage));
				return filter;
			}
			private set
			{
			}
		}
		
		new private static MessageSubscriptionProperties Properties
		{
			get
			{
				return new MessageSubscriptionProperties { DeliveryDelay = 1, MessageFilter = Filter};
			}
		}
		
		protected override bool ReceiveMessagesInternal (Guid subscriptionId, IEnumerable<Message> messages)
		{
			foreach (var m in messages) {
				if (m is EndPointMessage) {
					var endpoint = ((EndPointMessage) m).Endpoin;
					switch (m.Origin) {
						case MessageOrigin.Local:
							Infrastructure.Endpoints.AddInternal (endpoint);
							break;
						case MessageOrigin.Remote:
							// A Remote endpoint with no local match is not added. The miss is
							// traced at Error level, where the credential receiver uses
							// Information.
							if (Infrastructure.Endpoints.Any ((endp) => endp.EndpointType == endpoint.EndpointType && endp.Host == endpoint.Host)) {
								Infrastructure.Endpoints.First ((endp) => endp.EndpointType == endpoint.EndpointType && endp.Host == endpoint.Host).RefreshInternal(endpoint);
							} else {
								Infrastructure.TraceSource.TraceMessage (TraceEventType.Error, "endpoint hasn't been refreshed at the local collection because it isn't found at local collection, endpoint host:{0}, type:{1}", endpoint.Host, endpoint.EndpointType);
							}
							break;
						case MessageOrigin.Error:
							// With no matching type and host the message has no effect.
							if (Infrastructure.Endpoints.Any ((endp) => endp.EndpointType == endpoint.EndpointType && endp.Host == endpoint.Host)) {
								var existing = Infrastructure.Endpoints.First ((endp) => endp.EndpointType == endpoint.EndpointType && endp.Host == endpoint.Host);
								Infrastructure.Endpoints.RemoveInternal(existing);
							}
							break;
					}
				}
			}
			return true;
		}
	}
}
