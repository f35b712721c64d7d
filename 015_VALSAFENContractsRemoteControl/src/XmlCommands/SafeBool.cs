/*
 * Bool wrapper that XmlSerializer reads leniently and writes as true or false, and that converts
 * to and from bool implicitly; the default value is false.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.RemoteControl.XmlCommands
{
	public struct SafeBool : IXmlSerializable
	{
		public static implicit operator bool(SafeBool yn)
		{
			return yn._value;
		}

		public static implicit operator SafeBool(bool b)
		{
			return new SafeBool { _value = b };
		}

		#region IXmlSerializable realization

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// Case is ignored, so True, YES or Y read as true; any other text, such as 1 or an
			// empty element, reads as false.
			string elementContent = reader.ReadElementContentAsString().ToLowerInvariant();
			_value = (elementContent == "true" || elementContent == "yes" || elementContent == "y");
		}

		public void WriteXml(XmlWriter writer)
		{
			// Always writes the canonical words, so yes or y read in come back out as true.
			writer.WriteString(_value ? "true" : "false");
		}

		#endregion IXmlSerializable realization

		private bool _value;
	}
}
