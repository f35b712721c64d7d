/*
 * Carries one event notification setting as plain fields: an untyped Hashtable filter, a delivery
 * type, mail recipients, subject, description and an attachment switch.
 */
using System;
using System.Collections;

namespace Jalderia.Common
{
	[Obsolete("Use class Jalderia.ObjectModel.Notifications.EventNotificationParameters")]
	[Serializable]
	public struct JalderiaEventNotificationRule
	{
		public Hashtable			eventFilter;
		public JalderiaNotificationType	type;
		public string				mailRecepients;
		public bool					attachment;
		public string				description;
		public string				subject;
	}
}
