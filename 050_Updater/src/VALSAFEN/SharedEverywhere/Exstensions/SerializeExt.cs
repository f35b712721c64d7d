using System.IO;
using System.Xml.Serialization;

namespace VALSAFEN.SharedEverywhere.Exstensions
{
    public static class SerializeExt
    {
        /// <summary>
        /// The object written as XML by the serializer of its own type (so an object held through an
        /// interface is written whole); the Throttler logs its settings this way.
        /// </summary>
        public static string SerializeToString<T>(this T instance)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(instance.GetType()).Serialize(writer, instance);
                return writer.ToString();
            }
        }
    }
}
