/*
 * Marks a service contract interface with an identifier and a serializer choice. WebService<T>
 * reads it: with no attribute or with Xml it uses XmlSerializer, and with any other value it
 * raises the object graph item limit.
 */
using System;

namespace VALSAFEN.Contracts.Shared
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class EndpointIdentifierAttribute : Attribute
    {
        public EndpointIdentifierAttribute(string identifier, SerializerTypes serializerType = SerializerTypes.Xml)
        {
            this.serializerType = serializerType;
            Identifier = identifier;
        }

        public string Identifier { get; set; }

        /// <summary>
        /// Set only through the constructor argument, which defaults to Xml.
        /// </summary>
        private readonly SerializerTypes serializerType;

        public SerializerTypes SerializerType
        {
            get
            {
                return serializerType;
            }
        }

        public override string ToString()
        {
            return Identifier;
        }

        public enum SerializerTypes
        {
            Xml,
            DataContract,
            Default,
            Full,
            Json,
            XmlSerializer,
            ProtoBufWithWcf
        }
    }
}
