/*
 * Applies computer change messages to the infrastructure's Computers collection. Local messages
 * add the computer, Remote messages refresh the entry with the same id or add it when none exists,
 * and Error messages remove a matching entry. Messages of other types are skipped and every batch
 * is reported as handled.
 */
using Jalderia.ObjectModel.Messaging;
using Jalderia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Sdk.Directory;

namespace Jalderia.Sdk.Messaging
{
	class ComputerMessageReceiver : MessageReceiverHelper
	{
		internal ComputerMessageReceiver (Infrastructure infrastructure)
			: base (infrastructure, Properties)
		{
		}
		
		/// <summary>
		/// Built anew on each read, with one criterion pairing the Computer component with
		/// ComputerMessage; the setter discards any value.
		/// </summary>
		protected static MessageFilter Filter
		{
			get
			{
				var filter = new MessageFilter();
				filter.AddCriterion(JalderiaComponentFlag.Computer, typeof(ComputerMessage));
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
				return new MessageSubscriptionProperties { DeliveryDelay = 1, MessageFilter = Filter };
			}
		}
		
		protected override bool ReceiveMessagesInternal (Guid subscriptionId, IEnumerable<Message> messages)
		{
			foreach (var m in messages) {
				if (m is ComputerMessage) {
					var computerInfo = ((ComputerMessage) m).Computer;
					switch (m.Origin) {
						case MessageOrigin.Local:
							Infrastructure.Computers.AddInternal (computerInfo);
							break;
						case MessageOrigin.Remote:
							if (Infrastructure.Computers.Any ((c) => c.Id == computerInfo.id))
								Infrastructure.Computers.First ((c) => c.Id == computerInfo.id).RefreshInternal (computerInfo);
							else {
								Infrastructure.Computers.AddInternal (computerInfo);
							}
							break;
						case MessageOrigin.Error:
							// An error for a computer not held locally is ignored.
							if (Infrastructure.Computers.Any ((c) => c.Id == computerInfo.id)) {
								var comp = Infrastructure.Computers.First ((c) => c.Id == computerInfo.id);
								Infrastructure.Computers.RemoveInternal (comp);
							}
							break;
					}
				}
			}
			return true;
		}
	}
}
