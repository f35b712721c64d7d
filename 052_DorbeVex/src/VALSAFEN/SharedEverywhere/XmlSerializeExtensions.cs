namespace VALSAFEN.SharedEverywhere;

#region using

using System.IO;
using System.Xml.Serialization;

#endregion

/// <summary>Класс расширения: объект как XML-текст (для журнала).</summary>
public static class XmlSerializeExtensions
{
    /// <summary>XML-запись объекта по его фактическому типу.</summary>
    public static string SerializeToString(this object instance)
    {
        using (var writer = new StringWriter())
        {
            new XmlSerializer(instance.GetType()).Serialize(writer, instance);
            return writer.ToString();
        }
    }
}
