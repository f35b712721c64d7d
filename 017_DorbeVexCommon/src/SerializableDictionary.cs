/*
 * Dictionary that XmlSerializer can read and write. WriteXml emits one item element per entry,
 * holding key and value elements, each written with an XmlSerializer for its type. ReadXml parses
 * the same layout back and adds entries in document order.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DorbeVex.Common
{
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue>
		: System.Collections.Generic.Dictionary<TKey, TValue>, IXmlSerializable
	{
		public SerializableDictionary()
		{
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			var keySerializer = new XmlSerializer(typeof(TKey));
			var valueSerializer = new XmlSerializer(typeof(TValue));

			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();

			// An empty dictionary element has no content or end tag, so returning right after Read
			// avoids reading past it.
			if (wasEmpty)
				return;

			while (reader.NodeType != XmlNodeType.EndElement)
			{
				reader.ReadStartElement("item");

				reader.ReadStartElement("key");
				var key = (TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();

				reader.ReadStartElement("value");
				var value = (TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();

				// Add throws on a duplicate key, so a document that repeats a key fails partway
				// and leaves the entries read so far in place.
				this.Add(key, value);

				reader.ReadEndElement();
				// MoveToContent skips whitespace so that the loop test sees either the next item
				// or the closing tag.
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			var keySerializer = new XmlSerializer(typeof(TKey));
			var valueSerializer = new XmlSerializer(typeof(TValue));

			// Only the items are written here; the enclosing element comes from the serializer
			// that calls WriteXml.
			foreach (TKey key in Keys)
			{
				writer.WriteStartElement("item");

				writer.WriteStartElement("key");
				keySerializer.Serialize(writer, key);
				writer.WriteEndElement();

				writer.WriteStartElement("value");
				TValue value = this[key];
				valueSerializer.Serialize(writer, value);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
		}

		#endregion
	}
}
