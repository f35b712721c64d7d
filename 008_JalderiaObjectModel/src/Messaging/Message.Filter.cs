/*
 * Decides whether a message is let through by checking its component, then optionally its exact
 * runtime type and origin. Criteria are kept per component as a map from message type to origin. A
 * missing or empty map means any message from that component passes, and a filter with no criteria
 * passes everything. The filter serializes itself by storing each type as its full name and looks
 * the type up again when it is read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
	[Serializable]
	public class MessageFilter : ISerializable
	{
		/// <summary>
		/// One shared instance with no criteria, so PassMessage returns true for every message.
		/// </summary>
		public static readonly MessageFilter Empty = new MessageFilter();

		/// <summary>
		/// Component → (message type → allowed origin). A null or empty inner map stands for "any
		/// type of this component".
		/// </summary>
		private readonly Dictionary<JalderiaComponentFlag, Dictionary<Type, MessageOrigin>> criteria = new Dictionary<JalderiaComponentFlag, Dictionary<Type, MessageOrigin>>();

		public MessageFilter()
		{
		}

		public MessageFilter(SerializationInfo info, StreamingContext context)
			: this()
		{
			// Types are stored by full name so the filter survives serialization; a name that
			// Type.GetType cannot resolve is looked up in the loaded assemblies.
			var serializedCriteria = (List<KeyValuePair<JalderiaComponentFlag, List<KeyValuePair<string, MessageOrigin>>>>)info.GetValue("criteria", typeof(List<KeyValuePair<JalderiaComponentFlag, List<KeyValuePair<string, MessageOrigin>>>>));

			if (serializedCriteria != null)
			{
				// A null type list is restored as a null inner map, which PassMessage and ToString
				// both treat as "any type".
				foreach (KeyValuePair<JalderiaComponentFlag, List<KeyValuePair<string, MessageOrigin>>> componentCriteria in serializedCriteria)
				{
					Dictionary<Type, MessageOrigin> types = null;

					if (componentCriteria.Value != null)
					{
						types = new Dictionary<Type, MessageOrigin>();

						foreach (KeyValuePair<string, MessageOrigin> messageType in componentCriteria.Value)
						{
							// If neither Type.GetType nor any loaded assembly finds the name, the
							// key is null and Dictionary.Add throws ArgumentNullException.
							types.Add(Type.GetType(messageType.Key) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(messageType.Key)).FirstOrDefault(t => t != null), messageType.Value);
						}
					}

					criteria.Add(componentCriteria.Key, types);
				}
			}
		}

		/// <summary>
		/// Adds a component with no type restriction, or removes the type restrictions an existing
		/// criterion already has for it.
		/// </summary>
		public void AddCriterion(JalderiaComponentFlag component)
		{
			AddCriterion(component, null, MessageOrigin.None);
		}

		public void AddCriterion(JalderiaComponentFlag component, Type messageType)
		{
			if (messageType == null)
			{
				throw new ArgumentNullException("messageType");
			}

			AddCriterion(component, messageType, MessageOrigin.None);
		}

		public void AddCriterion(JalderiaComponentFlag component, Type messageType, MessageOrigin messageOrigin)
		{
			// Rejects three values: the all-bits value 0x0FFFFFFFFFFFFFFF, None, and any value
			// with bit 0x80000000 set. For example, 0x80000001 is rejected.
			if ((long)component == 0x0FFFFFFFFFFFFFFFL || component == JalderiaComponentFlag.None || ((long)component & 0x80000000L) == 0x80000000L)
			{
				throw new ArgumentOutOfRangeException("component", string.Format("The value {0} cannot be used in message filter", component));
			}

			IEnumerable<JalderiaComponentFlag> masks = (IEnumerable<JalderiaComponentFlag>)ReflectionHelper.GetEnumValues(typeof(JalderiaComponentFlag));

			// The value must equal one declared enum member, so a combination of two flags that is
			// not itself a member is rejected.
			if (masks.Count(componentFlag => componentFlag == component) == 0)
			{
				throw new ArgumentOutOfRangeException("component", string.Format("The mask value {0} cannot be used in message filter", component));
			}

			if (messageType != null)
			{
				if (!messageType.IsSubclassOf(typeof(Message)))
				{
					throw new ArgumentOutOfRangeException("messageType", string.Format("The message type {0} must be inherited from the Message class", messageType.Name));
				}
			}

			Dictionary<Type, MessageOrigin> messageAndSenderTypes;

			if (!criteria.TryGetValue(component, out messageAndSenderTypes))
			{
				criteria[component] = messageAndSenderTypes = new Dictionary<Type, MessageOrigin>();
			}

			// A type adds to, or replaces, the entry in the component's map. A null type clears
			// the map. Adding type T to a criterion that had no types restricts that component to
			// T alone.
			if (messageType != null)
			{
				messageAndSenderTypes[messageType] = messageOrigin;
			}
			else
			{
				messageAndSenderTypes.Clear();
			}
		}

		/// <summary>
		/// Example: with criteria {A: {T: None}}, a message of component A and exact type T passes.
		/// A subclass of T fails, because the lookup uses GetType() rather than inheritance. A
		/// message from component B also fails.
		/// </summary>
		public bool PassMessage(Message message)
		{
			if (criteria == null || criteria.Count == 0)
			{
				return true;
			}

			bool result = criteria.ContainsKey(message.Component);

			if (result)
			{
				Dictionary<Type, MessageOrigin> types = criteria[message.Component];

				if (types != null && types.Count != 0)
				{
					Type messageType = message.GetType();
					result = types.ContainsKey(messageType);

					if (result)
					{
						MessageOrigin messageOrigin = types[messageType];
						// HasFlag is true when every bit of message.Origin is set in the stored
						// origin, so a message whose Origin is zero always passes. A stored None
						// accepts any origin.
						result = messageOrigin == MessageOrigin.None || messageOrigin.HasFlag(message.Origin);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Example output: "component:A,types:any;" or "component:A,types:T[None];;". The extra ';'
		/// ends each component's entry.
		/// </summary>
		public override string ToString()
		{
			if (criteria.Count == 0)
			{
				return "component:any";
			}

			var sb = new StringBuilder();

			foreach (KeyValuePair<JalderiaComponentFlag, Dictionary<Type, MessageOrigin>> criterion in criteria)
			{
				sb.AppendFormat("component:{0},types:", criterion.Key);

				if (criterion.Value == null || criterion.Value.Count == 0)
				{
					sb.Append("any");
				}
				else
				{
					foreach (KeyValuePair<Type, MessageOrigin> type in criterion.Value)
					{
						sb.AppendFormat("{0}[{1}];", type.Key.Name, type.Value);
					}
				}

				sb.Append(';');
			}

			return sb.ToString();
		}

		/// <summary>
		/// Writes the same structure as lists of pairs with type names in place of Type objects,
		/// under the key "criteria" that the deserializing constructor reads.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			List<KeyValuePair<JalderiaComponentFlag, List<KeyValuePair<string, MessageOrigin>>>> serializedCriteria = null;

			if (criteria != null)
			{
				serializedCriteria = new List<KeyValuePair<JalderiaComponentFlag, List<KeyValuePair<string, MessageOrigin>>>>();

				foreach (KeyValuePair<JalderiaComponentFlag, Dictionary<Type, MessageOrigin>> componentCriteria in criteria)
				{
					List<KeyValuePair<string, MessageOrigin>> types = null;

					if (componentCriteria.Value != null)
					{
						types = new List<KeyValuePair<string, MessageOrigin>>();

						foreach (KeyValuePair<Type, MessageOrigin> messageType in componentCriteria.Value)
						{
							// FullName is read back with Type.GetType, and from the loaded
							// assemblies where that finds no type.
							types.Add(new KeyValuePair<string, MessageOrigin>(messageType.Key.FullName, messageType.Value));
						}
					}

					serializedCriteria.Add(new KeyValuePair<JalderiaComponentFlag, List<KeyValuePair<string, MessageOrigin>>>(componentCriteria.Key, types));
				}
			}

			info.AddValue("criteria", serializedCriteria);
		}
	}

	/// <summary>
	/// Pairs a filter with a delivery delay for one subscription. The unit of the delay is not
	/// defined here.
	/// </summary>
	[Serializable]
	public class MessageSubscriptionProperties
	{
		public MessageFilter MessageFilter { get; set; }
		public int DeliveryDelay { get; set; }
	}
}
