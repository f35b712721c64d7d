/*
 * Shared base for the SDK's message receivers. It holds the Infrastructure they update and
 * supplies the subscription settings common to all of them. It also gives a default handler that
 * accepts a batch without acting on it.
 */
using Jalderia.Common;
using Jalderia.ObjectModel.Messaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Jalderia.Sdk.Messaging
{
	abstract class MessageReceiverHelper : MessageReceiverBase
	{
		private Infrastructure infrastructure;
		
		internal MessageReceiverHelper (Infrastructure infrastructure, MessageSubscriptionProperties properties)
			: base (Sdk.Infrastructure.TraceSource, properties)
		{
			this.infrastructure = infrastructure;
		}
		
		public override IEnumerable<Guid> SubscriptionComputerIds
		{
			get
			{
				// Refreshes Computers on every read, then copies the ids into an array so the
				// caller gets a fixed snapshot.
				infrastructure.Computers.Refresh();
				return infrastructure.Computers.Select(c => c.Id).ToArray();
			}
		}
		
		public override TimeSpan SubscriptionInterval
		{
			get
			{
				return TimeSpan.FromSeconds(2d);
			}
		}
		
		public override IJalderiaDirectoryManager DirectoryManager
		{
			get
			{
				return infrastructure.ComputerManager;
			}
		}
		
		protected Infrastructure Infrastructure
		{
			get
			{
				return infrastructure;
			}
			private set
			{
			}
		}

		protected override bool ReceiveMessagesInternal (Guid subscriptionId, IEnumerable<Message> messages)
		{
			return true;
		}
	}
}
