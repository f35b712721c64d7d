/*
 * Applies credential change messages from the Tool component to the infrastructure's Credentials
 * collection. Entries are matched by the pair of credential type and host rather than by an id.
 * Local messages add, Remote messages refresh a match, and Error messages remove one; every batch
 * is reported as handled.
 */
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.Messaging;
using Jalderia.Sdk.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CredentialType = Jalderia.Common.Security.JalderiaCredentialType;

namespace Jalderia.Sdk.Messaging
{
	class CredentialMessageReceiver : MessageReceiverHelper
	{
		internal CredentialMessageReceiver (Infrastructure infrastructure)
			: base (infrastructure, Properties)
		{
		}
		
		protected static MessageFilter Filter
		{
			get
			{
				var filter = new MessageFilter();
				filter.AddCriterion(JalderiaComponentFlag.Tool, typeof(CredentialMessage));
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
				if (m is CredentialMessage) {
					var credential = ((CredentialMessage) m).Credential;
					switch (m.Origin) {
						case MessageOrigin.Local:
							// Added without first looking for a matching type and host, unlike the
							// Remote branch.
							Infrastructure.Credentials.AddInternal (credential);
							break;
						case MessageOrigin.Remote:
							// Unlike computers, a Remote credential with no local match is not
							// added. It is only traced at Information level, so this receiver
							// never grows the collection from Remote messages.
							if (Infrastructure.Credentials.Any ((cred) => (cred.CredentialType == credential.credentialType) && (cred.Host == credential.host))) {
								Infrastructure.Credentials.First ((cred) => (cred.CredentialType == credential.credentialType) && (cred.Host == credential.host)).RefreshInternal (credential);
							} else {
								Infrastructure.TraceSource.TraceMessage (TraceEventType.Information, "credential hasn't been refreshed at the local collection because it isn't found at local collection, credential host:{0}, type:{1}", credential.host, credential.credentialType);
							}
							break;
						case MessageOrigin.Error:
							// The same type and host test finds the entry to drop; with no match
							// the message is ignored.
							if (Infrastructure.Credentials.Any ((cred) => (cred.CredentialType == credential.credentialType) && (cred.Host == credential.host))) {
								var existing = Infrastructure.Credentials.First ((cred) => (cred.CredentialType == credential.credentialType) && (cred.Host == credential.host));
								Infrastructure.Credentials.RemoveInternal (existing);
							}
							break;
					}
				}
			}
			return true;
		}
	}
}
