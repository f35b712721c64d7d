using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>One XmlSerializer per type, built on first use and shared afterwards.</summary>
    public static class XmlSerializers
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        public static XmlSerializer Get(Type type)
        {
            return Serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }
    }
}
